/*
 * Stores persisted research progress as a string-to-integer map. LoadPersistentData merges a
 * loaded dictionary into the map and keeps the entity bag. Init replaces the map with an empty
 * one.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Data For Research Container
/// </summary>
public class ResearchContainerData : BaseComponentPersistentData {

    public Dictionary<string, int> ActiveResearch = new Dictionary<string, int>();

	public ResearchContainerData()
	{
	}
	
	public override void LoadPersistentData(Dictionary<string,object > componentData, EntityPersistentData bag)
	{
		if (componentData.ContainsKey("ActiveResearch"))
		{
			Dictionary<string, object> research = componentData["ActiveResearch"] as Dictionary<string, object>;
			foreach(var item in research)
			{
                // Convert.ToInt32 accepts any boxed numeric value the loader produced. An existing
                // key is overwritten.
                ActiveResearch[item.Key] = System.Convert.ToInt32(item.Value);
			}
		}
		Data=bag;
	}

    public void Init()
    {
        ActiveResearch = new Dictionary<string, int>();    
    }
}
