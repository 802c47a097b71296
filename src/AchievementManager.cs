using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the player's achievement progress. Each constant names the history counter that the
/// achievements' AchievementRequirement tasks read. An achievement whose task is met is claimed
/// at once: its grants are given and the server keeps the counter, the claim and the grants.
/// </summary>
public class AchievementManager
{
	public const string EQUIP_GEAR = "equip_gear";
	public const string HEROES = "heroes";
	public const string PVP_MATCH = "pvp_match";
	public const string ENEMIES_DEFEATED = "enemies_defeated";

	/// <summary>
	/// Adds increment to the history counter, and raises it to atLeast when that is higher.
	/// </summary>
	public void UpdateAchievementProgress(string counterName, int increment, int atLeast)
	{
		double value = Math.Max(GameState.Player.GetPlayerHistoryValue(counterName) + increment, atLeast);
		GameState.Player.History[counterName] = value;
		Dictionary<string, object> grants = new Dictionary<string, object>();
		List<object> claimed = new List<object>();
		foreach (GameObject template in ServiceLocator.EntityTemplates.Index.GetEntitiesByTag(Tags.ACHIEVMENT))
		{
			AchievementComponent achievement = template.GetComponent<AchievementComponent>();
			string id = template.GetEntityTemplateId();
			if (achievement == null || GameState.Player.CheckClaimedAchievement(id) || !achievement.IsVisible || !achievement.IsComplete)
			{
				continue;
			}
			foreach (Grant grant in achievement.Grants)
			{
				ServiceLocator.Rewards.DoGrant(grant);
				grants[grant.EntityTemplateId] = Convert.ToDouble(grants.GetOrDefault(grant.EntityTemplateId, 0d)) + grant.Value;
			}
			GameState.Player.AchievementsClaimed.Add(id);
			claimed.Add(id);
			ServiceLocator.UIManager.ShowFlyupText(JB.LocWithParams("achievement_complete", Hash.Create("name", achievement.LocalizedFriendlyName)));
		}
		new UpdateAchievementTransaction(counterName, value, claimed, grants).queue();
	}
}
