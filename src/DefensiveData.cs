/*
 * Loads the ids of defending heroes from saved component data, turning each entry into a string.
 */
using System.Collections.Generic;

public class DefensiveData : BaseComponentPersistentData
{
    public List<string> HeroIds = new List<string>();

    public DefensiveData()
    {
    }

    public override void LoadPersistentData(Dictionary<string, object> componentData, EntityPersistentData bag)
    {
        // The list is rebuilt on every load, so a missing or null HeroIds entry leaves it empty
        // rather than holding old ids.
        HeroIds = new List<string>();
        if (componentData.ContainsKey("HeroIds") && componentData["HeroIds"] != null)
        {
            List<object> heroIds = componentData["HeroIds"] as List<object>;
            foreach (object id in heroIds)
            {
                HeroIds.Add(id.ToString());
            }
        }
    }
}
