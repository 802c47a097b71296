/*
 * Stores units in an entity. This component holds the tab Label and the Capacity, while the
 * resident IDs live in the entity's StorageData. CanStore checks capacity, upgrade state and label
 * before anything is stored. StoreHero records the resident, stamps it and queues a server
 * transaction. RemoveHero and HasHero only touch the local resident list.
 */
using UnityEngine;
using System.Collections.Generic;

public class StorageComponent : BaseComponent 
{
	/* 
	 * The text for the label of the tab for where the unit goes
	 */
	public string Label;

	/* 
	 * How many units can be housed here
	 */
	public double Capacity;

    public StorageComponent()
    {

    }

	public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
	{
		base.InitializeComponent(entityName, componentData);
	}

	/// <summary>
	/// The comparison is strict, so with Capacity 3 and three residents the store is full.
	/// </summary>
	public bool HasRoom(EntityPersistentData persistData) { return persistData.Storage.Residents.Count < this.Capacity; }

	public bool CanStore(EntityPersistentData persistData, string potentialResidentEtId) {
		GameObject storable = ServiceLocator.EntityTemplates.getEntityTemplateByName(potentialResidentEtId);
		return this.CanStore(persistData, storable);
	}
	public bool CanStore(EntityPersistentData persistData, GameObject potentialResident) 
	{
		// Check capacity
		if(!this.HasRoom(persistData)) { return false; }
		
		// If it is here and upgrading, we cannot store it (removes it from the upgrade state ...)
		if(null != persistData.Upgrade && persistData.Upgrade.IsUpgrading()) { return false; }
		
		// The resident's template StatisticsComponent Labels must include this storage's Label,
		// and the first match returns true.
		List<string> labels = potentialResident.GetComponent<StatisticsComponent>().Labels;
		foreach (string label in labels)
		{
			if (this.Label == label) 
			{
				return true;	
			}
		}

		return false;
	}

	public void StoreHero(EntityPersistentData persistData, string sourceBuilding, string residentId)
	{
        persistData.Storage.Residents.Add(residentId);
		// Milliseconds divided by 1000 give seconds, so 1,500,000 ms is saved as 1500.
		GameState.Player.Heroes[residentId].Stats.StorageTimestamp = ServiceLocator.time.projectedServerTimeInMilliseconds/1000d;
        ServiceLocator.AchievementManager.UpdateAchievementProgress(AchievementManager.HEROES, 1, 0);
		StoreHeroTransaction txn = new StoreHeroTransaction(persistData.EntityId, sourceBuilding, residentId);	
		txn.queue();	
    }

	public void RemoveHero(EntityPersistentData persistData, string residentId)
	{
		// This only edits the local list and queues no transaction, unlike StoreHero.
		persistData.Storage.Residents.Remove(residentId);
	}
	
	public bool HasHero(EntityPersistentData persistData, string heroId){
		return persistData.Storage.Residents.Contains(heroId);	
	}
}
