using System.Collections.Generic;

/// <summary>
/// A piece of gear: the stats it adds to a hero and its requirement sets ("Recipe" to craft,
/// "Equip" to wear).
/// </summary>
public class ItemComponent : BaseComponent
{
	public double Strength;
	public double Agility;
	public double Intellect;
	public double PhysicalAttack;
	public double Armor;
	public double ArmorPenetration;
	public double MagicPower;
	public double MagicResistance;
	public double SpellPenetration;
	public double CriticalStrike;
	public double Dodge;
	public double LifeSteal;
	public double HealingPower;
	public float MaxHitPoints;
	public RequirementCollection Requirements;

	public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
	{
		this.Requirements = new RequirementCollection();
		this.Requirements.Initialize(componentData.GetSubtree("Requirements"));
		base.InitializeComponent(entityName, componentData);
	}

	public bool IsCraftable()
	{
		return this.Requirements.HasRequirements("Recipe");
	}
}
