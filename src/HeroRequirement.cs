using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A hero (extra data "HeroID") that fits a slot: StringValue names what it must be (the hero or
/// its template, its class, primary attribute or one of its labels; empty: any hero) and
/// CheckType/Value the level it must have.
/// </summary>
public class HeroRequirement : Requirement
{
	public static bool Check(Requirement req, Dictionary<string, object> extraData)
	{
		return HeroRequirement.CheckStringValue(req, extraData) && (string.IsNullOrEmpty(req.CheckType) || HeroRequirement.CheckValue(req, extraData));
	}

	public static bool CheckStringValue(Requirement req, Dictionary<string, object> extraData)
	{
		EntityPersistentData hero = HeroRequirement.HeroOf(extraData);
		if (hero == null || string.IsNullOrEmpty(req.StringValue))
		{
			return hero != null;
		}
		StatisticsComponent stats = ServiceLocator.EntityTemplates.getEntityTemplateByName(hero.EntityTemplateId).GetComponent<StatisticsComponent>();
		return Requirement.RunHeroCheck(hero, req.StringValue)
			|| (stats != null && (req.StringValue == stats.Class || req.StringValue == stats.PrimaryAttribute || stats.Labels.Contains(req.StringValue)));
	}

	public static bool CheckValue(Requirement req, Dictionary<string, object> extraData)
	{
		EntityPersistentData hero = HeroRequirement.HeroOf(extraData);
		return hero != null && Requirement.RunComparison(req.CheckType, hero.Stats.Level, req.Value);
	}

	private static EntityPersistentData HeroOf(Dictionary<string, object> extraData)
	{
		EntityPersistentData hero = null;
		if (extraData != null && extraData.ContainsKey("HeroID"))
		{
			GameState.Player.Heroes.TryGetValue(extraData["HeroID"] as string ?? string.Empty, out hero);
		}
		return hero;
	}
}
