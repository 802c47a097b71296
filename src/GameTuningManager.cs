/*
 * Holds balance values read from the master tuning entity and answers lookups on them. init must
 * run before any getter: it copies the injury times, storage capacities and opponent cost lists
 * from MasterTuningComponent. Each getter then does a linear or indexed lookup, falling back to 0
 * or -1 when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameTuningManager
{
	public double BaseSocialPoints;
	public double ActiveSocialPoints;
	public double SocialPointsHarvestCycle;
	public double GuildCost;
	public InjuryTimeElement[] InjuryTimes;
	public StorageCapacityMapping[] StorageCapacities;
	public List<int> FindOpponentCosts;
	public List<int> FindOpponentFoodCosts;

	public double GlobalBaseXP { get; set; }
	public double GlobalXPMod { get; set; }
	public double MinXpGrant { get; set; }
	public double MaxXpGrant { get; set; }

	protected Dictionary<string, object> rawData;

	public void init()
	{
		GameObject gameTuningEntity = ServiceLocator.EntityTemplates.getEntityTemplateByName("e_master_tuning");
		string jsonData = gameTuningEntity.GetComponent<MasterTuningComponent>().RawTuning;
		InjuryTimes = gameTuningEntity.GetComponent<MasterTuningComponent>().InjuryTimes;
		StorageCapacities = gameTuningEntity.GetComponent<MasterTuningComponent>().StorageCapacities;
		FindOpponentFoodCosts = gameTuningEntity.GetComponent<MasterTuningComponent>().OpponentFoodCosts;
		FindOpponentCosts = gameTuningEntity.GetComponent<MasterTuningComponent>().FindOpponentCosts;
	}

	public int GetInjuryTimeBySeverity(string severity)
	{
		// The first matching severity wins; unknown severities give 0.
		foreach( InjuryTimeElement inc in InjuryTimes)
		{
			if( inc.Severity == severity )
			{
				return inc.TotalTime;
			}
		}
		return 0;
	}

	public int GetStorageCapacity(string entityTemplateId)
	{
		foreach(StorageCapacityMapping mapping in StorageCapacities)
		{
			// The first mapping for the template wins; unlisted templates give 0.
			if( mapping.EntityTemplateId == entityTemplateId )
			{
				return mapping.Capacity;
			}
		}
		return 0;
	}

	public int GetFindOpponentCost(int guildLevel)
	{
		// Guild levels are 1-based here: with 3 costs, level 3 reads index 2 and level 4 returns
		// -1.
		if( FindOpponentCosts == null || FindOpponentCosts.Count < guildLevel)
			return -1;
		return FindOpponentCosts[guildLevel - 1];
	}

	public int GetFindOpponentFoodCost(int garrisonLevel)
	{
		// Garrison levels are 0-based, unlike GetFindOpponentCost: with 3 costs, levels 0 to 2 are
		// valid and 3 returns -1.
		if(FindOpponentFoodCosts == null || FindOpponentFoodCosts.Count <= garrisonLevel)
			return -1;
		return FindOpponentFoodCosts[garrisonLevel];
	}
}
