/*
 * Loads excavation requirements, leaving an empty collection when none are configured.
 */
using System.Collections.Generic;

public class ExcavateComponent : BaseComponent
{
    public RequirementCollection ExcavateRequirements;
    public ExcavateComponent()
    {
    }

    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {
        this.ExcavateRequirements = new RequirementCollection();
        if (componentData.ContainsKey("ExcavateRequirements"))
        {
            this.ExcavateRequirements.Initialize(componentData["ExcavateRequirements"] as Dictionary<string, object>);
        }
        base.InitializeComponent(entityName, componentData);
    }
}
