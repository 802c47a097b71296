using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A town's placed fixtures (GameState.Map), by entity id. loadFromServerData takes the "Map"
/// object of the server's login answer: { "Fixtures": [ entity (see EntityPersistentData), with
/// "Fixture": { "XPos", "YPos" } and any other component data ] } (or { id: entity }).
/// </summary>
public class Map
{
	public Dictionary<string, EntityPersistentData> Fixtures = new Dictionary<string, EntityPersistentData>();

	public void loadFromServerData(Dictionary<string, object> mapData)
	{
		this.Fixtures = new Dictionary<string, EntityPersistentData>();
		foreach (EntityPersistentData fixture in EntityPersistentData.ListFromServerData(mapData.GetOrDefault("Fixtures", null)))
		{
			this.Fixtures[fixture.EntityId] = fixture;
		}
	}

	public List<EntityPersistentData> GetFixturesByEntityTemplateId(string entityTemplateId)
	{
		List<EntityPersistentData> list = new List<EntityPersistentData>();
		foreach (EntityPersistentData fixture in this.Fixtures.Values)
		{
			if (fixture.EntityTemplateId == entityTemplateId)
			{
				list.Add(fixture);
			}
		}
		return list;
	}

	/// <summary>
	/// True when a fixture is of the template or of one inheriting from it.
	/// </summary>
	public bool HasBuilding(string entityTemplateId)
	{
		foreach (EntityPersistentData fixture in this.Fixtures.Values)
		{
			if (fixture.EntityTemplateId == entityTemplateId)
			{
				return true;
			}
			GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(fixture.EntityTemplateId, true);
			if (template != null && template.Inherits(entityTemplateId))
			{
				return true;
			}
		}
		return false;
	}

	public int CurrentlyUpgradingCount
	{
		get
		{
			int count = 0;
			foreach (EntityPersistentData fixture in this.Fixtures.Values)
			{
				if (fixture.Upgrade != null && fixture.Upgrade.IsUpgrading())
				{
					count++;
				}
			}
			return count;
		}
	}

	public List<EntityPersistentData> DefenseBuildings
	{
		get { return new List<EntityPersistentData>(this.Fixtures.Values).FindAll(fixture => fixture.Defensive != null); }
	}

	/// <summary>
	/// The barracks: fixtures whose template makes units.
	/// </summary>
	public List<EntityPersistentData> WarColleges
	{
		get { return new List<EntityPersistentData>(this.Fixtures.Values).FindAll(fixture => Map.TemplateHas<PvpCraftingComponent>(fixture)); }
	}

	/// <summary>
	/// The building the hero stays in to train, null when none.
	/// </summary>
	public EntityPersistentData GetTrainPointForHero(string entityId)
	{
		return new List<EntityPersistentData>(this.Fixtures.Values).Find(fixture => fixture.Storage != null && fixture.Storage.Residents != null && fixture.Storage.Residents.Contains(entityId));
	}

	private static bool TemplateHas<T>(EntityPersistentData fixture) where T : Component
	{
		GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(fixture.EntityTemplateId, true);
		return template != null && template.GetComponent<T>() != null;
	}

	/// <summary>
	/// True when a fixture covers the tile: from its position over its template's size.
	/// </summary>
	public bool IsTileOccupied(int xPos, int yPos)
	{
		foreach (EntityPersistentData fixture in this.Fixtures.Values)
		{
			if (fixture.Fixture == null)
			{
				continue;
			}
			GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(fixture.EntityTemplateId, true);
			FixtureComponent size = template == null ? null : template.GetComponent<FixtureComponent>();
			int xSize = size == null ? 1 : Mathf.Max(1, size.XSize);
			int ySize = size == null ? 1 : Mathf.Max(1, size.YSize);
			if (xPos >= fixture.Fixture.XPos && xPos < fixture.Fixture.XPos + xSize && yPos >= fixture.Fixture.YPos && yPos < fixture.Fixture.YPos + ySize)
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Places a scripted combat's defense units as fixtures at their cells and levels.
	/// </summary>
	public void loadFromLocalData(List<CombatUnitElement> units)
	{
		foreach (CombatUnitElement unit in units)
		{
			GameObject unitObject = ServiceLocator.EntityTemplates.createEntityByName(unit.Name);
			EntityPersistentData data = unitObject.GetData();
			if (data.Fixture == null) data.Fixture = new FixtureData();
			data.Fixture.XPos = unit.XPos;
			data.Fixture.YPos = unit.YPos;
			if (data.Stats != null)
			{
				data.Stats.EvolveLevelOverride = unit.Level;
				data.Stats.unitConfig = unit;
			}
			this.Fixtures[unitObject.GetEntityId()] = data;
		}
	}

	/// <summary>
	/// The power of the fixtures that fight (those with statistics).
	/// </summary>
	public int GetTotalDefensePower()
	{
		return Util.PowerOf(this.Fixtures.Values);
	}
}
