/*
 * Reads the forge's job group names; JobGroups stays null when none are configured.
 */
using System.Collections.Generic;

public class ForgeComponent : BaseComponent
{
    public List<string> JobGroups;

    public ForgeComponent()
    {
    }

    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {
        base.InitializeComponent(entityName, componentData);
        if (componentData.ContainsKey("JobGroups"))
        {
            this.JobGroups = new List<string>();
            List<object> jobGroupList = componentData["JobGroups"] as List<object>;
            foreach (object jobGroup in jobGroupList)
            {
                this.JobGroups.Add(jobGroup.ToString());
            }
        }
    }
}
