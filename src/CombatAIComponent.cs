/// <summary>
/// Marks a building that fights in a battle: the battle map gives it a combat entry and the
/// defense-building AI.
/// </summary>
public class CombatAIComponent : BaseComponent
{
}
