using System.Collections.Generic;

/// <summary>
/// A group of jobs ("jobgroup" tag) and when it is open.
/// </summary>
public class JobGroupComponent : BaseComponent
{
	public RequirementCollection Requirements;

	public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
	{
		this.Requirements = new RequirementCollection();
		this.Requirements.Initialize(componentData.GetSubtree("Requirements"));
		base.InitializeComponent(entityName, componentData);
	}
}
