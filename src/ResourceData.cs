using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Data for resources, mostly since it needs quantity
/// </summary>
public class ResourceData : BaseComponentPersistentData 
{
	public double quantity;

    public ResourceData()
	{
	}
	
	public override void LoadPersistentData(Dictionary<string,object > componentData, EntityPersistentData bag)
	{
		// The quantity is read as an int, so any fractional part saved is not restored.
		this.quantity = DictionaryExtensions.SafeGetInt(componentData, "Quantity");
		this.Data = bag;
	}
}
