/*
 * Records a PvP battle round by round. Each RoundBattleLog keeps dictionaries of fired attacks,
 * traits, abilities, hero positions and wards, and keeps health, meter and pillage values in
 * SecureDictionary instances behind getters and setters. PvpBattleLog.PrepForSerialization must
 * run before serializing, so each round copies its stored health and pillage values into the
 * public EntryHealth and PillageAmounts dictionaries. TraitLog describes one fired effect with its
 * distinct targets, round and caster.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PvpBattleLog
{
	public List<RoundBattleLog> RoundLogs;

	public PvpBattleLog ()
	{
		RoundLogs = new List<RoundBattleLog> ();
	}

	/// <summary>
	/// Walks every round in list order so each one builds its snapshot dictionaries.
	/// </summary>
	public void PrepForSerialization ()
	{
		foreach (RoundBattleLog log in RoundLogs) {
			log.PrepForSerialization ();
		}
	}
}

public class RoundBattleLog
{
    public Dictionary<string,List<TraitLog>> FiredAttacks;
    public Dictionary<string,List<TraitLog>> FiredTraits;
    public Dictionary<string,List<TraitLog>> FiredAbilities;
    public Dictionary<string,float> HeroPositions;
    public Dictionary<string,int> EntryWards;
    /// <summary>
    /// The constructor leaves EntryHealth and PillageAmounts null; only PrepForSerialization builds
    /// them.
    /// </summary>
    public Dictionary<string,int> EntryHealth;
    public Dictionary<string,int> PillageAmounts;

    private SecureDictionary secureHealth;
    private SecureDictionary secureMeter;
    private SecureDictionary securePillageAmounts;

    public RoundBattleLog ()
    {
        FiredAttacks = new Dictionary<string, List<TraitLog>>();
        FiredTraits = new Dictionary<string, List<TraitLog>>();
        FiredAbilities = new Dictionary<string, List<TraitLog>>();
        HeroPositions = new Dictionary<string, float>();
        EntryWards = new Dictionary<string, int>();

        secureHealth = new SecureDictionary("health");
        secureMeter = new SecureDictionary("meter");
        securePillageAmounts = new SecureDictionary("pillageAmounts");
    }

    public int GetHealth(string key)
    {
        return secureHealth.getIntVal(key);
    }

    /// <summary>
    /// When GameConstants.IMMORTAL_KOMBAT is set, a write that would lower stored health is
    /// dropped, so health can only stay the same or rise. For example, with 50 stored,
    /// SetHealth(key, 30) keeps 50 and SetHealth(key, 70) stores 70.
    /// </summary>
    public void SetHealth(string key, int val)
    {
        if(GameConstants.IMMORTAL_KOMBAT)
        {
            int currentVal = GetHealth(key);
            if(val < currentVal)
            {
                return;
            }
            secureHealth.setIntVal(key, val);
        }
        else
        {
            secureHealth.setIntVal(key, val);
        }
    }

    public int GetMeter(string key)
    {
        return secureMeter.getIntVal(key);
    }

    public void SetMeter(string key, int val)
    {
        // In ability-test combat any positive value becomes the maximum, so the meter is full
        // whenever it would not be empty.
        if(val > 0 && ServiceLocator.CombatManager.IsAbilityTest)
        {
            val = (int)MasterTuningComponent.Instance.ENERGYMax;
        }

        // Clamps to the range 0 to ENERGYMax, cast to int. With a maximum of 100, 130 stores 100
        // and -5 stores 0.
        if(val > MasterTuningComponent.Instance.ENERGYMax)
        {
            val = (int)MasterTuningComponent.Instance.ENERGYMax;
        }
        else if (val < 0)
        {
            val = 0;
        }
        secureMeter.setIntVal(key, val);
    }

    public int GetPillageAmount(string key)
    {
        return securePillageAmounts.getIntVal(key);
    }

    public void SetPillageAmount(string key, int val)
    {
        securePillageAmounts.setIntVal(key, val);
    }

    public void PrepForSerialization()
    {
        EntryHealth = new Dictionary<string, int>();
        // Heroes and units share EntryHealth, so an id that appears in both lists, or twice in
        // one, makes Add throw ArgumentException.
        var heroIds = ServiceLocator.CombatManager.GetAllHeroIds();
        foreach(var heroId in heroIds)
        {
            int health = secureHealth.getIntVal(heroId);
            EntryHealth.Add(heroId, health);
        }

        var unitIds = ServiceLocator.CombatManager.GetAllUnitIds();
        foreach(var unitId in unitIds)
        {
            int health = secureHealth.getIntVal(unitId);
            EntryHealth.Add(unitId, health);
        }

        // Only the coin and upgrade-material keys are copied; other keys set through
        // SetPillageAmount stay out of PillageAmounts.
        PillageAmounts = new Dictionary<string, int>();
        PillageAmounts.Add("e_resource_coin", securePillageAmounts.getIntVal("e_resource_coin"));
        PillageAmounts.Add("e_resource_upgradematerials", securePillageAmounts.getIntVal("e_resource_upgradematerials"));
    }
}

public class TraitLog
{
    public string Trait;
    public string Target;
    public float Value;

    List<CombatEntryComponent> targets;
    int round;
    string caster;

    public TraitLog()
    {
        targets = new List<CombatEntryComponent>();
    }

    /// <summary>
    /// Skips entries already in the list, so each target is kept once, in the order first added.
    /// </summary>
    public void AddTarget(CombatEntryComponent entry)
    {
        if(!targets.Contains(entry)) 
        {
            targets.Add(entry);
        }
    }

    /// <summary>
    /// Returns the internal list itself, so any change the caller makes shows up in this log.
    /// </summary>
    public List<CombatEntryComponent> GetTargets()
    {
        return targets;
    }

    public void SetRound(int roundIndex)
    {
        round = roundIndex;
    }

    public int GetRound()
    {
        return round;
    }

    public void SetCaster(string entityId)
    {
        caster = entityId;
    }

    public string GetCaster()
    {
        return caster;
    }
}
