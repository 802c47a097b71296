/*
 * Reads one battle definition from config: the rule flags, a named loot table, and hero and unit
 * lists for each side. The flags get defaults before the base initializer runs. Missing lists
 * become empty lists, and GetLoot searches the loot table.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CombatComponent : BaseComponent
{
	public string Title;
	public string Board;
	public string AdditiveColor,AlphaColor;
	public bool AllowOffenseTraits;
	public bool AllowDefenseTraits;
	public bool AllowOffenseAbilities;
	public bool AllowDefenseAbilities;
	public bool AllowInjuries;
	public bool ShowHud,ShowAbilities;
	public bool CanQuit;
	public bool RequireAttackUnits;
	public bool SkipVictory;
	public double CameraZoom;
	public string CameraPosition;
	public string OffenseFormation,DefenseFormation;
	public string PreferredLeader;
	public bool isCampaign;
	public int FoodRequired;
	
	public List<CombatLootElement> Loot;
	
	public List<CombatHeroElement> DefenseHeroes;
	public List<CombatUnitElement> DefenseUnits;
	
	public List<CombatHeroElement> OffenseHeroes;
	public List<CombatUnitElement> OffenseUnits;
	
	public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
	{
		AllowOffenseTraits = true;
		AllowDefenseTraits = true;
		AllowOffenseAbilities = true;
		AllowDefenseAbilities = true;
		AllowInjuries = true;
		ShowHud = true;
		ShowAbilities = true;
		CanQuit = false;
		RequireAttackUnits = true;
		CameraZoom = PvpMapScene.DEFAULT_ZOOM;
		
		Loot = new List<CombatLootElement>();
		if (componentData.ContainsKey("Loot")) {
			Dictionary<string,object> loot = (Dictionary<string,object>)componentData["Loot"];
			foreach (KeyValuePair<string,object> kvp in loot)
			{
				CombatLootElement lootElem = new CombatLootElement();
				lootElem.Name = kvp.Key;
				lootElem.Amount = Convert.ToDouble(kvp.Value);
				Loot.Add(lootElem);
			}
		}
		
		DefenseHeroes = ProcessHeroes(componentData,"DefenseHeroes");
		OffenseHeroes = ProcessHeroes(componentData,"OffenseHeroes");
		DefenseUnits = ProcessUnits(componentData,"DefenseUnits");
		OffenseUnits = ProcessUnits(componentData,"OffenseUnits");
		
		base.InitializeComponent(entityName, componentData);
	}
	
	/// <summary>
	/// A missing key gives an empty list. "Name" and "Level" are required, and indexing throws
	/// without them. HairType falls back to -1, while Evolve keeps its default when absent. Traits
	/// map each trait name to its level.
	/// </summary>
	protected List<CombatHeroElement> ProcessHeroes(Dictionary<string, object> componentData, string key)
	{
		List<CombatHeroElement> heroList = new List<CombatHeroElement>();
		if (componentData.ContainsKey(key)) {
			List<object> heroes = (List<object>)componentData[key];
			foreach (object o in heroes)
			{
				Dictionary<string,object> hero = (Dictionary<string,object>)o;
				CombatHeroElement heroElem = new CombatHeroElement();
				heroElem.ID = hero.SafeGetString("ID");
				heroElem.Name = hero["Name"].ToString();
				heroElem.Level = Convert.ToInt32(hero["Level"]);
				if (hero.ContainsKey("Evolve")) {
					heroElem.Evolve = Convert.ToInt32(hero["Evolve"]);
				}
				if (hero.ContainsKey("HairType")) {
					heroElem.HairType = Convert.ToInt32(hero["HairType"]);
				} else {
					heroElem.HairType = -1;
				}
				heroElem.IsCommander = hero.SafeGetBool("IsCommander");
				heroElem.Traits = new List<CombatTraitElement>();
				if (hero.ContainsKey("Traits")) {
					Dictionary<string,object> traits = (Dictionary<string,object>)hero["Traits"];
					foreach (KeyValuePair<string,object> kvp in traits)
					{
						CombatTraitElement trait = new CombatTraitElement();
						trait.Name = kvp.Key;
						trait.Level = Convert.ToInt32(kvp.Value);
						heroElem.Traits.Add(trait);
					}
				}
				if (hero.ContainsKey("StatsBonus")) {
					Dictionary<string,object> statsBonus = (Dictionary<string,object>)hero["StatsBonus"];
					heroElem.LoadStatsBonus(statsBonus);
				}
				heroList.Add(heroElem);
			}
		}
		return heroList;
	}
	
	protected List<CombatUnitElement> ProcessUnits(Dictionary<string, object> componentData, string key)
	{
		List<CombatUnitElement> unitList = new List<CombatUnitElement>();
		if (componentData.ContainsKey(key)) {
			List<object> heroes = (List<object>)componentData[key];
			foreach (object o in heroes)
			{
				Dictionary<string,object> unit = (Dictionary<string,object>)o;
				CombatUnitElement unitElem = new CombatUnitElement();
				unitElem.ID = unit.SafeGetString("ID");
				unitElem.Name = unit["Name"].ToString();
				// Level and Amount default to 1 and positions to 0, so a unit with only a Name
				// loads as one level-1 unit at (0,0).
				unitElem.Level = unit.ContainsKey("Level") ? Convert.ToInt32(unit["Level"]) : 1;
				unitElem.Amount = unit.ContainsKey("Amount") ? Convert.ToInt32(unit["Amount"]) : 1;
				unitElem.XPos = unit.ContainsKey("XPos") ? Convert.ToInt32(unit["XPos"]) : 0;
				unitElem.YPos = unit.ContainsKey("YPos") ? Convert.ToInt32(unit["YPos"]) : 0;
				unitList.Add(unitElem);
			}
		}
		return unitList;
	}
	
	/// <summary>
	/// Returns the first entry whose name matches, or 0 when none does.
	/// </summary>
	public double GetLoot(string name)
	{
		foreach (CombatLootElement loot in Loot)
		{
			if (loot.Name == name) {
				return loot.Amount;
			}
		}
		return 0;
	}
}
