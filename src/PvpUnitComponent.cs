/// <summary>
/// Marks a building that holds defending units on the battle map.
/// </summary>
public class PvpUnitComponent : BaseComponent
{
}
