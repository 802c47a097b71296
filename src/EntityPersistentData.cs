using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The saved state of one entity instance: its ids and one data object per saved component.
/// Server format of an entity: { "InstanceId": id, "Name": template id, "PersistentData": {
/// field name of this class (e.g. "Stats", "Fixture", "Upgrade"): that component's data } }, or
/// flat: { "EntityId", "EntityTemplateId", and the component data beside them }.
/// </summary>
public class EntityPersistentData
{
	public string EntityId;
	public string EntityTemplateId;

	public StatisticsData Stats;
	public FixtureData Fixture;
	public HarvestData Harvest;
	public DefensiveData Defensive;
	public StorageData Storage;
	public ResourceData Resource;
	public ResearchContainerData Research;
	public UpgradeData Upgrade;
	public HospitalData Hospital;
	public ProcessingData Processing;
	public PvpCraftingData PvpCrafting;
	public QuestData Quest;
	public RecruitmentData Recruitment;
	public BuildingEnergyData BuildingEnergy;

	/// <summary>
	/// Display stats of a hero or unit, filled by Initialize.
	/// </summary>
	public Dictionary<string, Dictionary<string, float>> AllStats;

	public static EntityPersistentData FromServerData(Dictionary<string, object> data)
	{
		if (data == null)
		{
			return null;
		}
		EntityPersistentData entity = new EntityPersistentData();
		entity.EntityId = data.SafeGetString("InstanceId") ?? data.SafeGetString("EntityId");
		entity.EntityTemplateId = data.SafeGetString("Name") ?? data.SafeGetString("EntityTemplateId");
		entity.Load(data.GetSubtree("PersistentData") ?? data);
		return entity;
	}

	/// <summary>
	/// Entities from a list of them, or from an object of entity id to entity.
	/// </summary>
	public static List<EntityPersistentData> ListFromServerData(object data)
	{
		List<EntityPersistentData> list = new List<EntityPersistentData>();
		IEnumerable<object> items = data is Dictionary<string, object> ? ((Dictionary<string, object>)data).Values : data as List<object>;
		foreach (object item in items ?? new List<object>())
		{
			list.Add(EntityPersistentData.FromServerData(item as Dictionary<string, object>));
		}
		return list;
	}

	/// <summary>
	/// Loads each component data named by a key of the data; the others stay as they are.
	/// </summary>
	public void Load(Dictionary<string, object> data)
	{
		if (data == null)
		{
			return;
		}
		foreach (FieldInfo field in typeof(EntityPersistentData).GetFields())
		{
			Dictionary<string, object> componentData = data.GetSubtree(field.Name);
			if (componentData != null && typeof(BaseComponentPersistentData).IsAssignableFrom(field.FieldType))
			{
				BaseComponentPersistentData persistent = (BaseComponentPersistentData)Activator.CreateInstance(field.FieldType);
				persistent.LoadPersistentData(componentData, this);
				field.SetValue(this, persistent);
			}
		}
	}

	/// <summary>
	/// Sets up a freshly created entity: its ids, and for a hero or unit default stats and their
	/// display values.
	/// </summary>
	public void Initialize(GameObject entity)
	{
		JuiceboxGameObjectComponent jgoc = entity.GetComponent<JuiceboxGameObjectComponent>();
		this.EntityId = jgoc.EntityId;
		this.EntityTemplateId = jgoc.EntityTemplateId;
		StatisticsComponent stats = entity.GetComponent<StatisticsComponent>();
		if (stats != null)
		{
			if (this.Stats == null)
			{
				this.Stats = new StatisticsData();
				this.Stats.LoadPersistentData(new Dictionary<string, object>(), this);
			}
			this.AllStats = stats.GetAllStatsForDisplay(this.Stats);
		}
	}

	/// <summary>
	/// The hero's own name, else its class name.
	/// </summary>
	public string GetNameLabel()
	{
		if (this.Stats != null && !string.IsNullOrEmpty(this.Stats.CustomName))
		{
			return this.Stats.CustomName;
		}
		return JB.GetEntityFriendlyName(this.EntityTemplateId);
	}

	public string GetLevelLabel()
	{
		int level = this.Stats != null ? this.Stats.Level : 1;
		return JB.LocWithParams("hero_level_label", Hash.Create("level", level.ToString(), "class", JB.GetEntityFriendlyName(this.EntityTemplateId)));
	}
}
