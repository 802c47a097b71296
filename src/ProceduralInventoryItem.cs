/*
 * Inventory item keyed by an id read from the entry's nested data dictionary.
 */
using System.Collections.Generic;

public class ProceduralInventoryItem : InventoryItem
{
	public string EntityID;
	
	public ProceduralInventoryItem()
	{
	}

	public void loadFromServerData(Dictionary<string,object>data)
	{
		// Writes quantity 1 into the caller's dictionary before the base parse runs.
		data["quantity"]=1;
		base.loadFromServerData(data);
		this.PersistentData = data["data"] as Dictionary<string, object>;
		EntityID = PersistentData["id"] as string;
	}
}
