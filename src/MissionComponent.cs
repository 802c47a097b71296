using System.Collections.Generic;

/// <summary>
/// A mission on the quest map: its quests in order, a special flag, and when it is open.
/// </summary>
public class MissionComponent : BaseComponent
{
	public string[] Quests;
	public string SpecialFlag;
	public RequirementCollection Requirements;

	public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
	{
		this.Requirements = new RequirementCollection();
		this.Requirements.Initialize(componentData.GetSubtree("Requirements"));
		base.InitializeComponent(entityName, componentData);
	}
}
