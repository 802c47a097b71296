/*
 * Rebuilds a barracks' saved state from server data: stored units are keyed by their entity id,
 * and each production entry becomes a PvpProduction holding its item name and sort time.
 */
using System.Collections.Generic;

/// <summary>
/// A barracks' saved state: the units stored (entity id to unit), the slots they fill and the
/// units still in production.
/// </summary>
public class PvpCraftingData : BaseComponentPersistentData
{
	public double NumSlotsStored;
	public Dictionary<string, EntityPersistentData> StoredUnits = new Dictionary<string, EntityPersistentData>();
	public List<PvpProduction> CurrentProductions = new List<PvpProduction>();

	public override void LoadPersistentData(Dictionary<string, object> componentData, EntityPersistentData bag)
	{
		base.LoadPersistentData(componentData, bag);
		// A fresh dictionary is made on every load, so units from an earlier load do not linger;
		// if two units share an entity id, the last one listed wins.
		this.StoredUnits = new Dictionary<string, EntityPersistentData>();
		foreach (EntityPersistentData unit in EntityPersistentData.ListFromServerData(componentData.GetOrDefault("StoredUnits", null)))
		{
			this.StoredUnits[unit.EntityId] = unit;
		}
		this.CurrentProductions = new List<PvpProduction>();
		// If the key is absent or its value is not a list, CurrentProductions stays empty.
		List<object> productions = componentData.ContainsKey("CurrentProductions") ? componentData["CurrentProductions"] as List<object> : null;
		if (productions != null)
		{
			foreach (object item in productions)
			{
				Dictionary<string, object> production = item as Dictionary<string, object>;
				this.CurrentProductions.Add(new PvpProduction { ItemName = production.SafeGetString("ItemName"), SortTime = production.SafeGetDouble("SortTime") });
			}
		}
	}
}
