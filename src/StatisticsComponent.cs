/*
 * Holds a unit's static statistics read from a parsed data tree, and turns them into display
 * values. InitializeComponent fills the label list, a per-level attribute table (LevelStrategy
 * records which of three source keys supplied it), the equipment slots and the recruit
 * requirements. The display methods work out a hero level from XP and an evolution level from
 * StatisticsData. The four-argument GetAttributesForDisplay then combines the level table, summed
 * gear bonuses, unlocked trait bonuses and master tuning factors in two passes: primary stats
 * first, then derived stats that read them. Static helpers map labels and stat names to icon names
 * and localized text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StatisticsComponent : BaseComponent {

    #region const

    /// <summary>
    /// Lowercase class labels that mapLabelToIcon matches exactly; the comparison is
    /// case-sensitive.
    /// </summary>
    public const string LABEL_FIGHTER = "fighter";
    public const string LABEL_MAGICIAN = "magician";
    public const string LABEL_ROGUE = "rogue";
    public const string LABEL_SCHOLAR = "scholar";
    public const string LABEL_TRADER = "trader";

    public const string LABEL_FIGHTER_ABRV = "f";
    public const string LABEL_MAGICIAN_ABRV = "m";
    public const string LABEL_ROGUE_ABRV = "r";
    public const string LABEL_SCHOLAR_ABRV = "s";
    public const string LABEL_TRADER_ABRV = "t";


    public const string HP = "Hp";
    public const string PERCENT_HP = "PercentHp";

    public const string GENDER_MALE = "Male";
    public const string GENDER_FEMALE = "Female";

    /// <summary>
    /// Set by InitializeComponent from whichever level-table key it finds. Only
    /// LEVEL_STRATEGY_EVOLVE makes the display overloads derive the hero level from XP; any other
    /// value, including 0 when no table was found, uses level 1.
    /// </summary>
    public const int LEVEL_STRATEGY_EVOLVE = 1;
    public const int LEVEL_STRATEGY_COUNTER = 2;
    public const int LEVEL_STRATEGY_UPGRADE = 3;

    public const int MAX_EQUIPMENT = 6;

    public const string STAT_POWER = "Power";

    /// <summary>
    /// Several of these strings serve both as keys read from the data tree in LoadLevelData and as
    /// keys of the dictionaries built by the display methods, so renaming one changes both.
    /// </summary>
    public const string STAT_STRENGTH = "Strength";
    public const string STAT_INTELLECT = "Intellect";
    public const string STAT_AGILITY = "Agility";
    public const string STAT_STRENGTH_GROWTH = "StrengthGrowth";
    public const string STAT_INTELLECT_GROWTH = "IntellectGrowth";
    public const string STAT_AGILITY_GROWTH = "AgilityGrowth";
    public const string STAT_ATTACK_SPEED = "AttackSpeed";
    public const string STAT_MOVE_SPEED = "MovementSpeed";
    public const string STAT_DODGE = "Dodge";
    public const string STAT_ARMOR_PENETRATION = "ArmorPenetration";
    public const string STAT_SPELL_PENETRATION = "SpellPenetration";
    public const string STAT_LIFE_STEAL = "LifeSteal";
    public const string STAT_HEALING_POWER = "HealingPower";
    public const string STAT_PHYSICAL_ATTACK = "PhysicalAttack";
    public const string STAT_MAGIC_POWER = "MagicPower";
    public const string STAT_MAXHP = "MaxHitPoints";
    public const string STAT_ARMOR = "Armor";
    public const string STAT_MAGIC_RESIST = "MagicResistance";
    public const string STAT_CRITICAL_STRIKE = "CriticalStrike";
    public const string STAT_ENERGY_ATTACK_MOD = "EnergyAttackMod";
    public const string STAT_ENERGY_DEFENSE_MOD = "EnergyDefenseMod";


    #endregion

    #region Properties

    /// <summary>
    /// Left null when the data has no "Labels" entry; GetLabelsAsString dereferences it without a
    /// check.
    /// </summary>
    public List<string> Labels;
    /// <summary>
    /// Read by the physical attack and magic power formulas, HouseName and MiniDesc. For physical
    /// attack, any value other than STAT_INTELLECT must name a stat computed in the first pass, or
    /// the dictionary lookup throws.
    /// </summary>
    public string PrimaryAttribute;
    public bool IsLevelCard;
    public string GrowthType;
    public string Class;
    public bool IsComplete;
    public bool HoldsFormation = true;
    public string SerializedResistances;
    /// <summary>
    /// Stays 0 when none of the three level-table keys is present in the component data.
    /// </summary>
    public int LevelStrategy;
    public int Rarity;
    public int RecruitmentTime;
    public int OathTime;
    /// <summary>
    /// Harvest rate is linear in level: BaseCPM plus level times CPMFactor.
    /// </summary>
    public double BaseCPM;
    public bool Sellable;
    public bool StoryHero;
    public double CPMFactor;
    public string DescriptionKey;
    public string Race;
    public string Sex;
    public string SkinTone = "Light";
    public int HairType = 1;
    public string HairColor = "Brown";
    /// <summary>
    /// Appended to "hero_rowName_" to form a localization key in MiniDesc.
    /// </summary>
    public int Row;
    public bool IsPlayerOwned;

    /// <summary>
    /// Indexed by evolution level minus one, whichever of the three level tables filled it; null if
    /// none was loaded.
    /// </summary>
    public AttributeEvolveLevel[] AttributeEvolveLevels;
    /// <summary>
    /// Indexed directly by the zero-based slot number taken from the equipment data keys.
    /// </summary>
    public EquipmentData[] EquipmentLevels;
    #endregion
    public RequirementCollection RecruitRequirements;

    /// <summary>
    /// Calls the base initializer first, then fills fields from the data tree. The three
    /// level-table keys are tried in order and the first one present wins. All three load into
    /// AttributeEvolveLevels; only LevelStrategy records which one was found. Equipment keys are
    /// used directly as array indices, so they must be the integers 0 to Count-1; keys 1 to 6 for
    /// six slots would run past the array. RecruitRequirements is created even when there is no
    /// data, so it is non-null after this call.
    /// </summary>
    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData) {
        base.InitializeComponent(entityName, componentData);

        if (componentData.ContainsKey("Labels")) {
            Labels = new List<string>();
            List<object> labelCollection = componentData["Labels"] as List<object>;
            foreach (object item in labelCollection) {
                Labels.Add(item.ToString());
            }

        }

        if (componentData.ContainsKey("AttributeEvolveLevels")) {
            LoadLevelData(componentData.GetSubtree("AttributeEvolveLevels"));
            LevelStrategy = LEVEL_STRATEGY_EVOLVE;
        }

        else if (componentData.ContainsKey("ResearchUpgradeLevels")) {
            LoadLevelData(componentData.GetSubtree("ResearchUpgradeLevels"));
            LevelStrategy = LEVEL_STRATEGY_COUNTER;
        }

        else if (componentData.ContainsKey("BuildingUpgradeLevels")) {
            LoadLevelData(componentData.GetSubtree("BuildingUpgradeLevels"));
            LevelStrategy = LEVEL_STRATEGY_UPGRADE;
        }

        if (componentData.ContainsKey("Equipment")) {
            Dictionary<string, object> equipmentTree = componentData.GetSubtree("Equipment");
            EquipmentLevels = new EquipmentData[equipmentTree.Count];
            foreach (KeyValuePair<string, object> pair in equipmentTree) {
                EquipmentData equipmentLevel = new EquipmentData();
                var currTree = pair.Value as Dictionary<string, object>;
                equipmentLevel.EquipmentCollection = currTree.SafeGetString("EquipmentCollection", string.Empty);
                equipmentLevel.TraitUnlock = currTree.SafeGetString("TraitUnlock", string.Empty);
                EquipmentLevels[Convert.ToInt32(pair.Key)] = equipmentLevel;
            }
        }
        RecruitRequirements = new RequirementCollection();
        if (componentData.ContainsKey("RecruitRequirements")) {
            RecruitRequirements.Initialize(componentData["RecruitRequirements"] as Dictionary<string, object>);
        }

    }
    /// <summary>
    /// Rebuilds AttributeEvolveLevels from a tree whose keys must be the integers 1 to Count. For
    /// example, keys "1", "2" and "3" fill slots 0, 1 and 2; a key of "0" or one above Count goes
    /// out of range.
    /// </summary>
    protected void LoadLevelData(Dictionary<string, object> evolveLevels) {

        // The array length comes from the entry count, so a missing level number leaves a null
        // slot and pushes a higher key out of range.
        AttributeEvolveLevels = new AttributeEvolveLevel[evolveLevels.Count];
        foreach (KeyValuePair<string, object> pair in evolveLevels) {
            var evolveLevel = new AttributeEvolveLevel();
            var evolveTree = pair.Value as Dictionary<string, object>;
            evolveLevel.BaseStrentgh = evolveTree.SafeGetDouble("BaseStrength");
            evolveLevel.StrengthGrowth = evolveTree.SafeGetDouble(STAT_STRENGTH_GROWTH);
            evolveLevel.BaseAgility = evolveTree.SafeGetDouble("BaseAgility");
            evolveLevel.AgilityGrowth = evolveTree.SafeGetDouble(STAT_AGILITY_GROWTH);
            evolveLevel.BaseIntellect = evolveTree.SafeGetDouble("BaseIntellect");
            evolveLevel.IntellectGrowth = evolveTree.SafeGetDouble(STAT_INTELLECT_GROWTH);
            evolveLevel.BaseHitPoints = evolveTree.SafeGetDouble("BaseHitPoints");
            evolveLevel.BaseArmor = evolveTree.SafeGetDouble("BaseArmor");
            evolveLevel.BaseMagicResistance = evolveTree.SafeGetDouble("BaseMagicResistance");
            evolveLevel.BaseAttackSpeed = evolveTree.SafeGetDouble("BaseAttackSpeed");
            // Movement speed, the penetrations, life steal, healing power and the energy mods
            // default to 1 when absent, and dodge defaults to 0. The base stats use
            // SafeGetDouble's own default.
            evolveLevel.MovementSpeed = evolveTree.SafeGetDouble(STAT_MOVE_SPEED, 1);
            evolveLevel.Dodge = evolveTree.SafeGetDouble(STAT_DODGE, 0);
            evolveLevel.ArmorPenetration = evolveTree.SafeGetDouble(STAT_ARMOR_PENETRATION, 1);
            evolveLevel.SpellPenetration = evolveTree.SafeGetDouble(STAT_SPELL_PENETRATION, 1);
            evolveLevel.LifeSteal = evolveTree.SafeGetDouble(STAT_LIFE_STEAL, 1);
            evolveLevel.HealingPower = evolveTree.SafeGetDouble(STAT_HEALING_POWER, 1);
            evolveLevel.EnergyAttackMod = evolveTree.SafeGetDouble(STAT_ENERGY_ATTACK_MOD, 1);
            evolveLevel.EnergyDefenseMod = evolveTree.SafeGetDouble(STAT_ENERGY_DEFENSE_MOD, 1);

            // Unlike RecruitRequirements, a level without a "Requirements" entry keeps a null
            // Requirements.
            if (evolveTree.ContainsKey("Requirements")) {
                evolveLevel.Requirements = new RequirementCollection();
                evolveLevel.Requirements.Initialize(evolveTree["Requirements"] as Dictionary<string, object>);
            }
            // Subtracts one because level keys are one-based while the array is zero-based.
            AttributeEvolveLevels[(Convert.ToInt32(pair.Key)) - 1] = evolveLevel;
        }
    }

    /// <summary>
    /// Returns an empty list when no equipment was loaded. Otherwise it lists the trait ids in slot
    /// order and skips slots whose TraitUnlock is empty.
    /// </summary>
    public List<string> GetAllTraits() {
        List<string> traitIds = new List<string>();
        if (EquipmentLevels != null) {
            foreach (EquipmentData eq in EquipmentLevels) {
                if (!string.IsNullOrEmpty(eq.TraitUnlock)) {
                    traitIds.Add(eq.TraitUnlock);
                }
            }
        }
        return traitIds;
    }
    /// <summary>
    /// Returns the equipment index correponding to the given trait. For instance colonel doe's
    /// first trait corresponds to which equipment level?
    /// </summary>
    /// <param name="traitId"></param>
    /// <returns></returns>
    public int GetEquipmentIndexForTrait(string traitId) {
        // Counts only trait-bearing slots before the match, so the result is the trait's position
        // among traits, not its slot number. For slots [none, "a", none, "b"], "b" returns 1, not
        // 3. An unknown id returns -1, and an empty id matches the first slot without a trait.
        int equipLevel = 0;
        for (int i = 0; i < EquipmentLevels.Length; i++) {
            if (EquipmentLevels[i].TraitUnlock == traitId) { return equipLevel; }
            if (!string.IsNullOrEmpty(EquipmentLevels[i].TraitUnlock)) { equipLevel++; }
        }
        return -1;
    }

    public int GetEquipmentLevelForTrait(string traitId) {
        return 1;
    }


    /// <summary>
    /// Joins the Capitalize result of each label with commas and no spaces; throws if Labels was
    /// never loaded.
    /// </summary>
    public string GetLabelsAsString() {
        // convert labels to a string
        var capitalLabels = new string[Labels.Count];
        for (int i = 0; i < Labels.Count; i++) {
            capitalLabels[i] = Labels[i].Capitalize();
        }
        return string.Join(",", capitalLabels);
    }

    /// <summary>
    /// The result depends only on Sellable; persistData is not read.
    /// </summary>
    public bool CanSell(EntityPersistentData persistData) {
        return Sellable;
    }

    /// <summary>
    /// Example: BaseCPM 10, CPMFactor 2 and level 5 give 10 + 5 * 2 = 20.
    /// </summary>
    public double GetCurrentHarvestRate(EntityPersistentData persistData) {
        double level = persistData.Stats.Level;
        double harvestRate = BaseCPM + level * CPMFactor;
        return harvestRate;
    }

    /// <summary>
    /// Builds the full display set, then divides the sum of the three primary base values by the
    /// tuning POWERMod. For example, 30 + 20 + 10 with POWERMod 2 gives 30. A null Stats is handled
    /// by GetAllStatsForDisplay.
    /// </summary>
    public double GetPower(EntityPersistentData persistData) {
        var tuning = ServiceLocator.EntityTemplates.getEntityTemplateByName("e_master_tuning").GetComponent<MasterTuningComponent>();
        Dictionary<string, Dictionary<string, float>> stats = GetAllStatsForDisplay(persistData.Stats);
        return (stats[STAT_STRENGTH]["base"] + stats[STAT_AGILITY]["base"] + stats[STAT_INTELLECT]["base"]) / tuning.POWERMod;
    }

    /// <summary>
    /// The default display list. It omits attack speed, movement speed and the energy mods, so
    /// GetAllStatsForDisplay never returns those. It must keep Strength, Agility and Intellect
    /// because the derived stats in the list read them.
    /// </summary>
    public static string[] StatsToDisplay = new string[] {STAT_STRENGTH, STAT_AGILITY, STAT_INTELLECT, STAT_PHYSICAL_ATTACK, STAT_ARMOR, STAT_MAGIC_POWER, STAT_MAGIC_RESIST, STAT_MAXHP,
        STAT_LIFE_STEAL ,STAT_HEALING_POWER ,STAT_DODGE ,STAT_CRITICAL_STRIKE, STAT_ARMOR_PENETRATION, STAT_SPELL_PENETRATION, STAT_STRENGTH_GROWTH , STAT_AGILITY_GROWTH , STAT_INTELLECT_GROWTH};

    /// <summary>
    /// The hero level is looked up from XP only for the evolve strategy with real data. A null
    /// statsData is replaced only after that check, so it keeps level 1, and its evolution level
    /// comes from a default StatisticsData.
    /// </summary>
    public Dictionary<string, Dictionary<string, float>> GetAllStatsForDisplay(StatisticsData statsData) {
        int heroLevel = 1;
        if(LevelStrategy == LEVEL_STRATEGY_EVOLVE && statsData != null) {
            heroLevel = ServiceLocator.GrowthCurveManager.GetCurrentHeroLevel((int)statsData.XP);
        }
        if (statsData == null) { statsData = new StatisticsData(); }
        return GetAllStatsForDisplay(statsData, heroLevel, statsData.EffectiveEvolutionLevel);
    }

    /// <summary>
    /// Fixes the attribute list to StatsToDisplay and uses the caller's levels unchanged.
    /// </summary>
    public Dictionary<string, Dictionary<string, float>> GetAllStatsForDisplay(StatisticsData statsData, int heroLevel, int evolveLevel) {
        return GetAttributesForDisplay(StatsToDisplay, statsData, heroLevel, evolveLevel);
    }

    /// <summary>
    /// Each Statistic has a base value and then any traits/gear applied after. Ex: STAT_STRENGTH has a base and then may have traits or gear that affect it after.
    /// Returns a dictionary with the Attribute names as a key, and another Dictionary<string, float>
    /// With types of bonus as a key and then a float value.
    /// Dictionary<"Strength", Dictionary<"base", float>>
    /// </summary>
    /// <param name="AttributeNames"></param>
    /// <param name="statsData"></param>
    /// <returns></returns>
    public Dictionary<string, Dictionary<string, float>> GetAttributesForDisplay(string[] AttributeNames, StatisticsData statsData) {

        int heroLevel = 1;
        // XP is truncated to int before the growth-curve lookup.
        if (LevelStrategy == LEVEL_STRATEGY_EVOLVE && statsData != null) {
            heroLevel = ServiceLocator.GrowthCurveManager.GetCurrentHeroLevel((int)statsData.XP);
        }
        int evolveLevel = 1;
        // The replacement lets the four-argument overload read bonus fields without a null check.
        // It happens after the level lookup, so a null input still gives hero level 1.
        if (statsData == null) {
            statsData = new StatisticsData();
            evolveLevel = statsData.EffectiveEvolutionLevel;
        }
        else {
            evolveLevel = statsData.EffectiveEvolutionLevel;
        }
        return GetAttributesForDisplay(AttributeNames, statsData, heroLevel, evolveLevel);
    }

    /// <summary>
    /// Precondition: AttributeEvolveLevels must be loaded and evolveLevel must not exceed its
    /// length. A name in AttributeNames that the switches do not handle is left out, and a
    /// duplicate name throws on Add.
    /// </summary>
    public Dictionary<string, Dictionary<string, float>> GetAttributesForDisplay(string[] AttributeNames, StatisticsData statsData, int heroLevel, int evolveLevel) {
        var statsToDisplay = new Dictionary<string, Dictionary<string, float>>();
        var individualStat = new Dictionary<string, float>();
        float statValue = 0;
        // Clamps only from below: 0 or a negative value reads slot 0, while a value above the
        // table length throws.
        if (evolveLevel < 1) { evolveLevel = 1; }
        var attrEvolveLevel = AttributeEvolveLevels[evolveLevel - 1];
        // Both bonus dictionaries come pre-filled with zeros, so the indexer reads below find
        // every key the formulas use.
        Dictionary<string, float> gearBonuses = GetGearAttributesForDisplay(statsData);
        Dictionary<string, float> traitBonuses = GetTraitAttributesForDisplay(statsData);
        // The tuning component is looked up again on each call from the "e_master_tuning"
        // template.
        MasterTuningComponent tuning = ServiceLocator.EntityTemplates.getEntityTemplateByName("e_master_tuning").GetComponent<MasterTuningComponent>();
        //first run through: setup main stats since other stats take base stats in their calcualtions
        foreach (string s in AttributeNames) {
            // statValue is shared across iterations and reset to 0 after each stored stat.
            bool addStat = false;
            string statName = s;
            switch (s) {
                case (STAT_STRENGTH):
                    // Only the growth term is floored, and the whole sum is then truncated by the
                    // int cast. Example: base 20, growth 2.5, level 4 gives floor(7.5) = 7; with a
                    // bonus of 1, gear 3 and trait 0 the result is 31.
                    statValue = (int)(attrEvolveLevel.BaseStrentgh + Math.Floor(attrEvolveLevel.StrengthGrowth * (heroLevel - 1)) + statsData.StrengthBonus
                        + gearBonuses[s] + traitBonuses[s]);
                    addStat = true;
                    break;
                case (STAT_AGILITY):
                    statValue = (int)(attrEvolveLevel.BaseAgility + Math.Floor(attrEvolveLevel.AgilityGrowth * (heroLevel - 1)) + statsData.AgilityBonus
                        + gearBonuses[s] + traitBonuses[s]);
                    addStat = true;
                    break;
                case (STAT_INTELLECT):
                    statValue = (int)(attrEvolveLevel.BaseIntellect + Math.Floor(attrEvolveLevel.IntellectGrowth * (heroLevel - 1)) + statsData.IntellectBonus
                        + gearBonuses[s] + traitBonuses[s]);
                    addStat = true;
                    break;
                // Growth values are reported per level, as stored, with no level multiplication or
                // bonuses.
                case (STAT_STRENGTH_GROWTH):
                    statValue = (float)attrEvolveLevel.StrengthGrowth;
                    addStat = true;
                    break;
                case (STAT_AGILITY_GROWTH):
                    statValue = (float)attrEvolveLevel.AgilityGrowth;
                    addStat = true;
                    break;
                case (STAT_INTELLECT_GROWTH):
                    statValue = (float)attrEvolveLevel.IntellectGrowth;
                    addStat = true;
                    break;
                // Movement speed takes no gear, trait or StatisticsData bonus.
                case (STAT_MOVE_SPEED):
                    statValue = (float)attrEvolveLevel.MovementSpeed;
                    addStat = true;
                    break;
                case (STAT_DODGE):
                    // Dodge and the stats below add the level value, the StatisticsData bonus,
                    // gear and trait, with no rounding.
                    statValue = (float)(attrEvolveLevel.Dodge + statsData.DodgeBonus)
                        + gearBonuses[s] + traitBonuses[s];
                    addStat = true;
                    break;
                case (STAT_ARMOR_PENETRATION):
                    statValue = (float)(attrEvolveLevel.ArmorPenetration + statsData.ArmorPenetrationBonus)
                        + gearBonuses[s] + traitBonuses[s];
                    addStat = true;
                    break;
                case (STAT_SPELL_PENETRATION):
                    statValue = (float)(attrEvolveLevel.SpellPenetration + statsData.SpellPenetrationBonus)
                        + gearBonuses[s] + traitBonuses[s];
                    addStat = true;
                    break;
                case (STAT_LIFE_STEAL):
                    statValue = (float)(attrEvolveLevel.LifeSteal + statsData.LifeStealBonus)
                        + gearBonuses[s] + traitBonuses[s];
                    addStat = true;
                    break;
                case (STAT_HEALING_POWER):
                    statValue = (float)(attrEvolveLevel.HealingPower + statsData.HealingPowerBonus)
                        + gearBonuses[s] + traitBonuses[s];
                    addStat = true;
                    break;
                // The energy mods come from the level table alone.
                case (STAT_ENERGY_ATTACK_MOD):
                    statValue = (float)attrEvolveLevel.EnergyAttackMod;
                    addStat = true;
                    break;
                case (STAT_ENERGY_DEFENSE_MOD):
                    statValue = (float)attrEvolveLevel.EnergyDefenseMod;
                    addStat = true;
                    break;
            }

            // A fresh inner dictionary is made after each stat. Reusing one would make every entry
            // share it, and the second "base" Add would throw.
            if (addStat) {
                individualStat.Add("base", statValue);
                statsToDisplay.Add(statName, individualStat);
                individualStat = new Dictionary<string, float>();
                statValue = 0;
            }
        }
        //second run through: get secondary/derivative stats
        foreach (string s in AttributeNames) {
            bool addStat = false;
            string statName = s;
            switch (s) {
                // Example: agility 20 with PATKMod 0.5 gives 10; a Strength primary of 30 adds 30,
                // for 40 before bonuses. An Intellect primary adds nothing here.
                case (STAT_PHYSICAL_ATTACK):
                    statValue = (float)(statsToDisplay[STAT_AGILITY]["base"] * tuning.PATKMod
                        + gearBonuses[s] + statsData.PhysicalAttackBonus + traitBonuses[s]);
                    if (PrimaryAttribute != STAT_INTELLECT) {
                        statValue += (float)(statsToDisplay[PrimaryAttribute]["base"]);
                    }
                    addStat = true;
                    break;
                // The agility-free multiplier comes from GetMPMod, chosen by PrimaryAttribute.
                case (STAT_MAGIC_POWER):
                    statValue = (float)(statsToDisplay[STAT_INTELLECT]["base"] * tuning.GetMPMod(PrimaryAttribute)
                        + gearBonuses[s] + statsData.MagicPowerBonus + traitBonuses[s]);
                    addStat = true;
                    break;
                case (STAT_MAXHP):
                    // Truncated to int. Example: base 100 plus strength 30 times MAXHPMod 10 gives
                    // 400 before gear, trait and bonus.
                    statValue = (int)(attrEvolveLevel.BaseHitPoints + (statsToDisplay[STAT_STRENGTH]["base"] * tuning.MAXHPMod)
                        + gearBonuses[s] + traitBonuses[s]
                        + statsData.HitPointsBonus);
                    addStat = true;
                    break;
                case (STAT_ARMOR):
                    // Example: strength 30 / STRACMod 3 = 10, plus agility 20 / AGIACMod 4 = 5,
                    // plus base armor 2, gives 17 before bonuses.
                    statValue = (float)(statsToDisplay[STAT_STRENGTH]["base"] / tuning.STRACMod + statsToDisplay[STAT_AGILITY]["base"] / tuning.AGIACMod
                        + gearBonuses[s] + traitBonuses[s]
                        + (float)(attrEvolveLevel.BaseArmor + statsData.ArmorBonus));
                    addStat = true;
                    break;
                case (STAT_MAGIC_RESIST):
                    statValue = (float)(statsToDisplay[STAT_INTELLECT]["base"] / tuning.INTMRMod
                        + gearBonuses[s] + traitBonuses[s]
                        + (float)(attrEvolveLevel.BaseMagicResistance + statsData.MagicResistanceBonus));
                    addStat = true;
                    break;
                // Critical strike has no level-table base; it is agility over CRITICALSTRIKEMod
                // plus bonuses.
                case (STAT_CRITICAL_STRIKE):
                    statValue = (float)(statsToDisplay[STAT_AGILITY]["base"] / tuning.CRITICALSTRIKEMod
                        + gearBonuses[s] + traitBonuses[s]
                        + (statsData.CriticalStrikeBonus));
                    addStat = true;
                    break;
                // Higher agility lowers this value. Example: base 2, agility 50 and ATKSPDMod 50
                // give 2 / (1 + 1) = 1. No gear or trait bonus is applied. It appears only when
                // named explicitly, since StatsToDisplay lacks it.
                case (STAT_ATTACK_SPEED):
                    statValue = (float)attrEvolveLevel.BaseAttackSpeed / (1 + statsToDisplay[STAT_AGILITY]["base"] / tuning.ATKSPDMod);
                    addStat = true;
                    break;
            }

            if (addStat) {
                individualStat.Add("base", statValue);
                statsToDisplay.Add(statName, individualStat);
                individualStat = new Dictionary<string, float>();
                statValue = 0;
            }
        }
        return statsToDisplay;
    }
    /// <summary>
    /// Sums bonuses over every non-empty equipment name, each treated as an entity template
    /// carrying an ItemComponent. It returns all zeros for null data. Movement speed, attack speed
    /// and critical strike keys are created but never increased here.
    /// </summary>
    public Dictionary<string, float> GetGearAttributesForDisplay(StatisticsData statsData) {
        Dictionary<string, float> gearBonuses = new Dictionary<string, float>();
        gearBonuses[STAT_STRENGTH] = 0;
        gearBonuses[STAT_AGILITY] = 0;
        gearBonuses[STAT_INTELLECT] = 0;
        gearBonuses[STAT_PHYSICAL_ATTACK] = 0;
        gearBonuses[STAT_ARMOR] = 0;
        gearBonuses[STAT_MAGIC_POWER] = 0;
        gearBonuses[STAT_MAGIC_RESIST] = 0;
        gearBonuses[STAT_MAXHP] = 0;
        gearBonuses[STAT_LIFE_STEAL] = 0;
        gearBonuses[STAT_HEALING_POWER] = 0;
        gearBonuses[STAT_DODGE] = 0;
        gearBonuses[STAT_ARMOR_PENETRATION] = 0;
        gearBonuses[STAT_SPELL_PENETRATION] = 0;
        gearBonuses[STAT_MOVE_SPEED] = 0;
        gearBonuses[STAT_ATTACK_SPEED] = 0;
        gearBonuses[STAT_CRITICAL_STRIKE] = 0;
        if (statsData != null && statsData.CurrentEquipment != null) {
            foreach (string equipment in statsData.CurrentEquipment) {
                if (!string.IsNullOrEmpty(equipment)) {
                    GameObject equipmentEnt = ServiceLocator.EntityTemplates.getEntityTemplateByName(equipment);
                    ItemComponent itemComponent = equipmentEnt.GetComponent<ItemComponent>();
                    gearBonuses[STAT_STRENGTH] += (float)itemComponent.Strength;
                    gearBonuses[STAT_AGILITY] += (float)itemComponent.Agility;
                    gearBonuses[STAT_INTELLECT] += (float)itemComponent.Intellect;
                    gearBonuses[STAT_PHYSICAL_ATTACK] += (float)itemComponent.PhysicalAttack;
                    gearBonuses[STAT_ARMOR] += (float)itemComponent.Armor;
                    gearBonuses[STAT_MAGIC_POWER] += (float)itemComponent.MagicPower;
                    gearBonuses[STAT_MAGIC_RESIST] += (float)itemComponent.MagicResistance;
                    gearBonuses[STAT_MAXHP] += itemComponent.MaxHitPoints;
                    gearBonuses[STAT_LIFE_STEAL] += (float)itemComponent.LifeSteal;
                    gearBonuses[STAT_HEALING_POWER] += (float)itemComponent.HealingPower;
                    gearBonuses[STAT_DODGE] += (float)itemComponent.Dodge;
                    gearBonuses[STAT_ARMOR_PENETRATION] += (float)itemComponent.ArmorPenetration;
                    gearBonuses[STAT_SPELL_PENETRATION] += (float)itemComponent.SpellPenetration;
                }
            }
        }
        return gearBonuses;
    }

    /// <summary>
    /// Walks the traits this unit's equipment slots unlock, not the keys of statsData.Traits. Only
    /// traits with a value above 0 there contribute GetTraitValue of that value, and several traits
    /// aimed at one attribute add up. TargetAttribute must be one of the pre-filled keys, or the +=
    /// throws. statsData.Traits must be non-null when statsData is.
    /// </summary>
    public Dictionary<string, float> GetTraitAttributesForDisplay(StatisticsData statsData) {

        // initialize stats
        Dictionary<string, float> traitStats = new Dictionary<string, float> {
            {STAT_STRENGTH, 0f},
            {STAT_AGILITY, 0f},
            {STAT_INTELLECT, 0f},
            {STAT_PHYSICAL_ATTACK, 0f},
            {STAT_ARMOR, 0f},
            {STAT_MAGIC_POWER, 0f},
            {STAT_MAGIC_RESIST, 0f},
            {STAT_MAXHP, 0f},
            {STAT_LIFE_STEAL, 0f} ,
            {STAT_HEALING_POWER, 0f} ,
            {STAT_DODGE, 0f} ,
            {STAT_ARMOR_PENETRATION, 0f},
            {STAT_SPELL_PENETRATION, 0f},
            {STAT_MOVE_SPEED, 0f},
            {STAT_ATTACK_SPEED, 0f},
            {STAT_CRITICAL_STRIKE, 0f},
            {STAT_ENERGY_ATTACK_MOD, 0f},
            {STAT_ENERGY_DEFENSE_MOD, 0f},
        };

        if (statsData != null) {
            var traits = GetAllTraits();
            foreach (string traitName in traits) {
                if (!string.IsNullOrEmpty(traitName)) {
                    if (statsData.Traits.ContainsKey(traitName) && statsData.Traits[traitName] > 0) {
                        GameObject traitTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(traitName);
                        TraitComponent traitCmp = traitTemplate.GetComponent<TraitComponent>();
                        if (!string.IsNullOrEmpty(traitCmp.TargetAttribute) && statsData.Traits.ContainsKey(traitName)) {
                            traitStats[traitCmp.TargetAttribute] += traitCmp.GetTraitValue(statsData.Traits[traitName]);
                        }
                    }
                }
            }
        }
        return traitStats;
    }

    /// <summary>
    /// Logs a banner, then hands off to DescribeFields.
    /// </summary>
    public override void Describe() {
        GameLog.debug("-------------------");
        GameLog.debug("Statistics");
        GameLog.debug("-------------------");
        this.DescribeFields();
    }


    #region static hash tree methods

    /// <summary>
    /// Exact, case-sensitive match; abbreviations and unknown labels return an empty string.
    /// </summary>
    public static String mapLabelToIcon(String label) {

        switch (label) {
            case LABEL_FIGHTER:
                return "IconFighter@sprite";
            case LABEL_MAGICIAN:
                return "IconMagician@sprite";
            case LABEL_ROGUE:
                return "IconRogue@sprite";
            case LABEL_TRADER:
                return "IconTrader@sprite";
            case LABEL_SCHOLAR:
                return "IconScholar@sprite";
        }
        return string.Empty;
    }

    /// <summary>
    /// Unknown names, such as STAT_POWER, return an empty string. MaxHitPoints maps to "stat_hp".
    /// </summary>
    public static string StatFriendlyName(string statName) {

        switch (statName) {
            case STAT_STRENGTH:
                return JB.Loc("stat_strength");
            case STAT_AGILITY:
                return JB.Loc("stat_agility");
            case STAT_INTELLECT:
                return JB.Loc("stat_intellect");
            case STAT_PHYSICAL_ATTACK:
                return JB.Loc("stat_physical_attack");
            case STAT_ARMOR:
                return JB.Loc("stat_armor");
            case STAT_MAGIC_POWER:
                return JB.Loc("stat_magic_power");
            case STAT_MAGIC_RESIST:
                return JB.Loc("stat_magic_resist");
            case STAT_MAXHP:
                return JB.Loc("stat_hp");
            case STAT_LIFE_STEAL:
                return JB.Loc("stat_life_steal");
            case STAT_HEALING_POWER:
                return JB.Loc("stat_healing_power");
            case STAT_DODGE:
                return JB.Loc("stat_dodge");
            case STAT_ARMOR_PENETRATION:
                return JB.Loc("stat_armor_penetration");
            case STAT_SPELL_PENETRATION:
                return JB.Loc("stat_spell_penetration");
            case STAT_MOVE_SPEED:
                return JB.Loc("stat_move_speed");
            case STAT_ATTACK_SPEED:
                return JB.Loc("stat_attack_speed");
            case STAT_CRITICAL_STRIKE:
                return JB.Loc("stat_critical_strike");
            case STAT_ENERGY_ATTACK_MOD:
                return JB.Loc("stat_energy_attack_mod");
            case STAT_ENERGY_DEFENSE_MOD:
                return JB.Loc("stat_energy_defense_mod");
            //extras, growth stats is removed in favor of mini desc. They exist in the hashdictionary in main display so just place it here for consistency
            case STAT_STRENGTH_GROWTH:
                return JB.Loc("stat_strength_growth");
            case STAT_AGILITY_GROWTH:
                return JB.Loc("stat_agility_growth");
            case STAT_INTELLECT_GROWTH:
                return JB.Loc("stat_intellect_growth");
        }
        return string.Empty;
    }
    public string ClassFriendlyName {
        get {
            string className = string.Empty;
            return new string((from c in className where !char.IsControl(c) select c).ToArray());
        }
    }

    public string ClassDescription {
        get {
            return string.Empty;
        }
    }

    /// <summary>
    /// Any PrimaryAttribute other than the three primary stats returns an empty string.
    /// </summary>
    public string HouseName {
        get {
            switch (PrimaryAttribute) {
                case STAT_INTELLECT:
                    return JB.Loc("e_building_house_int_train_00", "Buildings");
                case STAT_STRENGTH:
                    return JB.Loc("e_building_house_str_train_00", "Buildings");
                case STAT_AGILITY:
                    return JB.Loc("e_building_house_agi_train_00", "Buildings");
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Row 2 with PrimaryAttribute "Strength" gives the keys "hero_rowName_2" and "stat_strength",
    /// the same stat key StatFriendlyName uses. A null PrimaryAttribute throws on ToLower.
    /// </summary>
    public string MiniDesc {
        get {
            return JB.LocWithParams("hero_minidesc", Hash.Create(
                "rowName", JB.Loc("hero_rowName_" + Row),
                "primaryAttribute", JB.Loc("stat_" + PrimaryAttribute.ToLower())));
        }
    }
    #endregion
}

/// <summary>
/// One level's attribute values as filled by LoadLevelData and read by the display formulas.
/// </summary>
[Serializable]
public class AttributeEvolveLevel {
    public double MovementSpeed;
    public double StrengthGrowth;
    public double AgilityGrowth;
    public double IntellectGrowth;
    public double BaseStrentgh;
    public double BaseAgility;
    public double BaseIntellect;
    public double BaseHitPoints;
    public double BaseArmor;
    public double BaseMagicResistance;
    public double BaseAttackSpeed;
    public double Dodge;
    public double ArmorPenetration;
    public double SpellPenetration;
    public double LifeSteal;
    public double HealingPower;
    public double EnergyAttackMod;
    public double EnergyDefenseMod;
    public RequirementCollection Requirements;
}

/// <summary>
/// One equipment slot. TraitUnlock is an empty string, not null, when the data names no trait,
/// which GetAllTraits and GetEquipmentIndexForTrait rely on.
/// </summary>
[Serializable]
public class EquipmentData {
    public string EquipmentCollection;
    public string TraitUnlock;
}
