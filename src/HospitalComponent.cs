using System.Collections.Generic;

/// <summary>
/// A building that heals injured heroes, and what healing (and rushing it) requires.
/// </summary>
public class HospitalComponent : BaseComponent
{
	public RequirementCollection HealRequirements;

	public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
	{
		this.HealRequirements = new RequirementCollection();
		this.HealRequirements.Initialize(componentData.GetSubtree("HealRequirements"));
		base.InitializeComponent(entityName, componentData);
	}
}
