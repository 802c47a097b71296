/*
 * Holds an entity's resident IDs, read as strings from the saved "Residents" list, or started
 * empty through Init for a new store.
 */
using UnityEngine;
using System.Collections.Generic;


public class StorageData : BaseComponentPersistentData 
{
	public StorageData()
	{
	}

	// Getter
	public List<string> Residents { get; protected set;}

	// Loader
	public override void LoadPersistentData(Dictionary<string, object> componentData, EntityPersistentData bag)
	{
		
		if(componentData.ContainsKey("Residents")) 
		{
			this.Residents = new List<string>();
			List<object> residentList = componentData["Residents"] as List<object>;
			
			foreach (object resident in residentList)
			{
				this.Residents.Add(resident.ToString());
			}
		}
		this.Data = bag;
	}

	// Setter
	public void Init()
	{
		// Gives a freshly created storage an empty resident list.
		this.Residents = new List<string>();
	}

}
