/// <summary>
/// A combat action of a trait or hero (the combat's sequences live in
/// ../CombatActionComponent.cs): its order among a trait's actions, the attribute it uses and
/// whether it is the hero's ability. Filled from the data by the base initializer.
/// </summary>
public class CombatActionComponent : BaseComponent
{
	public int Priority;
	public string CombatAttribute;
	public bool IsAbility;
}
