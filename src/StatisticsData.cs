using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Saved per-hero state. Each load rebuilds every member from the component dictionary, so a field
/// absent from the save takes the default given there.
/// </summary>
public class StatisticsData : BaseComponentPersistentData {

	/*
	 * Other saved data is found in the EntityPersistentData object itself
	 */
    public string CustomName;				// We let the player re-name the hero
	public double StorageTimestamp;				// When did the hero get saved
	public double CurrentHp;					// Pull in from combat at the time of storage
	public double XP;							// Amount of XP for the creature
	public double EvolveLevel;					// The evolution level to display
	public double EquipmentLevel;				// Equipping equipment up to this level decides what appears on the models
	public List<string> CurrentEquipment;		// the pieces of equipment the hero currently has
	public Dictionary<string, int> Traits;      // dictionary of Trait names and levels

    // tst stats for hero generation
    public double StrengthBonus;
    public double AgilityBonus;
    public double IntellectBonus;
    public double PhysicalAttackBonus;
    public double ArmorBonus;
    public double MagicResistanceBonus;
    public double CriticalStrikeBonus;
    public double MagicPowerBonus;
    public double DodgeBonus;
    public double ArmorPenetrationBonus;
    public double SpellPenetrationBonus;
    public double LifeStealBonus;
    public double HealingPowerBonus;
    public double HitPointsBonus;
    public int HairType;

	/*
	 * Not saved on hero, but used for state information from training, etc when we store
	 * Don't depend on these members being available though.
	 */
	public double InjuryDuration;			// How much longer is the hero injured. How long is their cooldown
	public double InjuryTime;				// The unit time (in seconds) that the unit has been injured since
	public double InjuryPriority;			// The minimum relative unit time to progress through the injury
	public string InjurySeverity;			// What type of injury did we get

	// Overrides for evolve level
	public double EvolveLevelOverride;

	// If not enough players to opponents, we make a temp clone of the hero
	public bool isTemp;
	
	// If the allies/opponents are set for heroes, save off their configs
	public CombatHeroElement heroConfig = null;
	public CombatUnitElement unitConfig = null;
	
	public StatisticsData() {
	}

	// This loads our data from the persistent bag into our members
	public override void LoadPersistentData(Dictionary<string, object> componentData, EntityPersistentData bag) {
		
		// we allow renaming of heroes
        CustomName = componentData.SafeGetString("CustomName", string.Empty);
		
		// Storage meta data
		StorageTimestamp	= componentData.SafeGetInt("StorageTimestamp", 0);
		// The saved key is "HP", not the field name.
		CurrentHp 			= componentData.SafeGetInt("HP", 0);			
		XP 					= componentData.SafeGetInt("XP", 0);
		StrengthBonus		= componentData.SafeGetInt("StrengthBonus", 0);
		AgilityBonus		= componentData.SafeGetInt("AgilityBonus", 0);
		IntellectBonus		= componentData.SafeGetInt("IntellectBonus", 0);
		PhysicalAttackBonus	= componentData.SafeGetInt("PhysicalAttackBonus", 0);
		ArmorBonus			= componentData.SafeGetInt("ArmorBonus", 0);
		MagicResistanceBonus= componentData.SafeGetInt("MagicResistanceBonus", 0);
		CriticalStrikeBonus = componentData.SafeGetInt("CriticalStrikeBonus", 0);
		MagicPowerBonus		= componentData.SafeGetInt("MagicPowerBonus", 0);
		DodgeBonus			= componentData.SafeGetInt("DodgeBonus", 0);
		ArmorPenetrationBonus= componentData.SafeGetInt("ArmorPenetrationBonus", 0);
		SpellPenetrationBonus= componentData.SafeGetInt("SpellPenetrationBonus", 0);
		LifeStealBonus		= componentData.SafeGetInt("LifeStealBonus", 0);
		HealingPowerBonus	= componentData.SafeGetInt("HealingPowerBonus", 0);
		HitPointsBonus		= componentData.SafeGetInt("HitPointsBonus", 0);

		EquipmentLevel 		= componentData.SafeGetInt("EquipmentLevel", 0);
		// Evolve level defaults to 1, while the other numeric stats default to 0.
		EvolveLevel 		= componentData.SafeGetInt("EvolveLevel", 1);

		// Reset stuff that changes on loading
		InjuryTime = 0;
		InjuryDuration = 0;
		InjuryPriority = 0;
		InjurySeverity = string.Empty;
		isTemp = false;

		// 1 is the Default hairtype
        HairType            = (componentData.ContainsKey("HairType") && Convert.ToInt32(componentData["HairType"]) != 0) ? Convert.ToInt32(componentData["HairType"]) : 1;

        // Rebuilt on every load. With no CurrentEquipment key the hero gets an empty list, and
        // each saved entry is kept in its string form.
        CurrentEquipment = new List<string>();
        // Create the list of equipment
        if (componentData.ContainsKey("CurrentEquipment"))
        {
            List<object> eqStringObjects = componentData["CurrentEquipment"] as List<object>;
            foreach (var eqObj in eqStringObjects)
            {
                CurrentEquipment.Add(eqObj.ToString());
            }
        }

        // Trait levels may arrive as any numeric type and are converted to int. With no Traits key
        // the hero gets an empty dictionary.
        Traits = new Dictionary<string, int>();
        // copy the traits dictionary
        if (componentData.ContainsKey("Traits"))
        {
            Dictionary<string, object> traits = componentData["Traits"] as Dictionary<string, object>;
            foreach (var trait in traits)
            {
                Traits[trait.Key] = Convert.ToInt32(trait.Value);
            }
        }
		// Data is assigned last. EffectiveEvolutionLevel treats a null Data as a hero that was
		// never loaded.
		Data = bag;
	}

	/// <summary>
	/// Merges a combat config into this hero. Traits are added or overwritten by name but never
	/// removed, and every bonus is replaced outright.
	/// </summary>
	public void SyncWithCombatConfig(CombatHeroElement che, StatisticsComponent statsConfig)
	{
        //copy over traits
        foreach(CombatTraitElement t in che.Traits){
            Traits[t.Name] = t.Level;
        }

        // -1 means the combat config sets no hair, so the template's hair type is used.
        if (che.HairType == -1)
        {
            HairType = statsConfig.HairType;
        }
        else
        {
            HairType = che.HairType;
        }

        StrengthBonus		= che.StrengthBonus;
		AgilityBonus		= che.AgilityBonus;
		IntellectBonus		= che.IntellectBonus;
		PhysicalAttackBonus	= che.PhysicalAttackBonus;
		ArmorBonus			= che.ArmorBonus;
		MagicResistanceBonus= che.MagicResistanceBonus;
		CriticalStrikeBonus = che.CriticalStrikeBonus;
		MagicPowerBonus		= che.MagicPowerBonus;
		DodgeBonus			= che.DodgeBonus;
		ArmorPenetrationBonus= che.ArmorPenetrationBonus;
		SpellPenetrationBonus= che.SpellPenetrationBonus;
		LifeStealBonus		= che.LifeStealBonus;
		HealingPowerBonus	= che.HealingPowerBonus;
		HitPointsBonus		= che.HitPointsBonus;
	}

	// You should load from the entity template name
	public StatisticsComponent ConfigurationComponent {
		// Looked up from the entity template on every access; nothing is cached.
		get { return this.EntityTemplate.GetComponent<StatisticsComponent>();}
	}
	
	/// <summary>
	/// Precedence is: an unloaded hero uses EvolveLevel, then a positive override, then the
	/// template's LevelStrategy. With strategy 2 and a counter of 4, the level is 5.
	/// </summary>
	public int EffectiveEvolutionLevel {
		
		get {
			
			// If we aren't loaded (for example a temp hero, just use the evolve level) 
			// Since config has nothing to do with the level (you level based on xp in the new system)
			if(null == this.Data) {
				return (int)EvolveLevel;
			}

			// If we are setting an override do that instead
			if(this.EvolveLevelOverride > 0) {
				return (int)EvolveLevelOverride;
			}
			
			switch(ConfigurationComponent.LevelStrategy)
			{
			case 2:		// level from the template's counter
				return 1 + (int)GameState.Player.GetCounterValue(ConfigurationComponent.GetEntityTemplateId() + "_level");
			case 3:		// level from upgrades
				// Under strategy 3, a hero that has upgrade data reports level 1.
				if(Data.Upgrade != null) {
					return 1;
				} else {
					return (int)EvolveLevel;
				}
			default:
				return (int)EvolveLevel;
			}
		}
	}

	// initialize hair colors, mimic hero creator usage
	public void InitHairColor(string hairColor)
	{
		GameObject heroAppearanceTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName("e_character_appearance");
		List<Color> hairColors = heroAppearanceTemplate.GetComponent<HeroAppearanceComponent>().ConvertHairColor(hairColor); 
	}

    public int Level
    {
        // Level comes from the growth curve, fed XP truncated to an int.
        get { return ServiceLocator.GrowthCurveManager.GetCurrentHeroLevel((int)XP); }
    }

    public void ResetEquipment()
    {
        // Blanks up to the first six slots. Entries are blanked rather than removed so slot positions
        // stay fixed.
        for (int i = 0; i < Math.Min(6, CurrentEquipment.Count); i++)
        {
            CurrentEquipment[i] = string.Empty;
        }
    }
}
