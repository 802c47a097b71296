/*
 * Reads a mapping category and a list of entity ids, as strings, from configuration data.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class EntityMappingsComponent : BaseComponent
{
    public string MappingCategory;
    public List<string> EntityIds;

    public EntityMappingsComponent()
    {
    }

    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {
        if (componentData.ContainsKey("mapCategory"))
        {
            this.MappingCategory = componentData["mapCategory"].ToString();
        }
        if (componentData.ContainsKey("entities"))
        {
            this.EntityIds = (componentData["entities"] as List<object>).ConvertAll(id => id.ToString());
        }
    }
}
