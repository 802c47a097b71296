using System;
using System.Collections.Generic;

/// <summary>
/// A condition on the hero of extra data "HeroID": StringValue names the hero (entity or template
/// id, empty for any hero) and CheckType with Value bound the hero's level.
/// </summary>
[Serializable]
public class HeroRequirement : Requirement
{
	private static EntityPersistentData HeroOf(Dictionary<string, object> extraData)
	{
		EntityPersistentData hero = null;
		if (extraData != null && extraData.ContainsKey("HeroID"))
		{
			GameState.Player.Heroes.TryGetValue(Convert.ToString(extraData["HeroID"]), out hero);
		}
		return hero;
	}

	private static int LevelOf(EntityPersistentData hero)
	{
		return hero != null && hero.Stats != null ? hero.Stats.Level : 0;
	}

	public static bool CheckStringValue(Requirement req, Dictionary<string, object> extraData)
	{
		EntityPersistentData hero = HeroOf(extraData);
		return hero != null && (string.IsNullOrEmpty(req.StringValue) || RunHeroCheck(hero, req.StringValue));
	}

	public static bool CheckValue(Requirement req, Dictionary<string, object> extraData)
	{
		return RunComparison(req.CheckType, LevelOf(HeroOf(extraData)), req.Value);
	}

	public static bool Check(Requirement req, Dictionary<string, object> extraData)
	{
		return CheckStringValue(req, extraData) && (string.IsNullOrEmpty(req.CheckType) || CheckValue(req, extraData));
	}

	/// <summary>
	/// Levels the hero still lacks.
	/// </summary>
	public static double Delta(Requirement req, Dictionary<string, object> extraData)
	{
		return req.Value - LevelOf(HeroOf(extraData));
	}
}
