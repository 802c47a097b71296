/*
 * Builds per-level aether requirements and reward lists for guilds from the e_guild_level_curve
 * template, and scans those rewards for the next relic capacity unlock. init must run before the
 * lookups, which read both dictionaries by level.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuildLevelCurveManager
{
	public Dictionary <int, int> LevelDistances = new Dictionary<int, int>();
	public Dictionary <int, List<Grant>> LevelRewards = new Dictionary<int, List<Grant>>();


	public void init()
	{
		GameObject levelEntity = ServiceLocator.EntityTemplates.getEntityTemplateByName("e_guild_level_curve");
		GuildLevelCurveComponent levelComponent = levelEntity.GetComponent<GuildLevelCurveComponent>();
		
		for( int i = 0; i < levelComponent.CurveData.Length; i++)
		{
			int level = levelComponent.CurveData[i].Level;
			int aether = levelComponent.CurveData[ i ].AetherDistance;
			List<Grant> rewards = levelComponent.CurveData[ i ].LevelRewards;
			
			// A level appearing twice in the curve data keeps its last entry.
			LevelDistances[ level ] = aether;
			LevelRewards[ level ] = rewards;

		}
	}

	public int GetAetherRequiredForLevel(int level)
	{
		// Levels not in the curve throw KeyNotFoundException, as does GetRewardsForLevel.
		return LevelDistances[level];
	}

	public List<Grant> GetRewardsForLevel(int level)
	{
		return LevelRewards[level];
	}

	/// <summary>
	/// Scans levels from the given one onward up to Count, skipping levels with no entry;
	/// -1 when none unlocks relic capacity.
	/// </summary>
	public int GetNextRelicUnlock(int level)
	{
		for (int i = level; i <= LevelRewards.Count; ++ i)
		{
			if (LevelRewards.ContainsKey(i) && LevelRewards[ i ] != null)
			{
				List<Grant> rewards = LevelRewards[i];

				//bail if relic capacity unlock is found
				for (int c = 0; c < rewards.Count; ++ c)
				{
					Grant grant = rewards[c];
					// Matching is by exact template id.
					if (grant.EntityTemplateId == "e_resource_relic_active_capacity")
					{
						return i;
					}
				}
			}
		}
		return -1; 
	}
}
