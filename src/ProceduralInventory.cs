/*
 * Groups server inventory entries into a two-level map, first by resource and then by entity id,
 * parsing each entry with ProceduralInventoryItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ProceduralInventory
{
	public Dictionary<string,Dictionary<string,ProceduralInventoryItem>> Values;
	
	public ProceduralInventory()
	{
		Values = new Dictionary<string, Dictionary<string, ProceduralInventoryItem>>();
	}
	
	public void loadFromServerData(List<object>data)
	{
		GameLog.info("Loading inventory from server data");
		if (data!=null)
		{
			GameLog.info("Inventory data length: "+data.Count);
			for (int i=0; i<data.Count; i++)
			{
				var entry = data[i] as Dictionary<string,object>;
				var itm = new ProceduralInventoryItem();
				itm.loadFromServerData(entry);
				if (Values.ContainsKey(itm.Resource)==false)
                {
                    Values[itm.Resource]=new Dictionary<string, ProceduralInventoryItem>();
                }
                // A later entry with the same resource and entity id overwrites the earlier one.
                // Null data leaves Values unchanged.
                Values[itm.Resource][itm.EntityID]=itm;
			}
		}
	}
}
