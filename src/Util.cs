using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Shared helpers: time and colour formats, target tokens, hero ordering and power.
/// </summary>
public static class Util
{
	private static HashSet<string> done = new HashSet<string>();
	private static System.Random random = new System.Random();

	/// <summary>
	/// An int in [min, max).
	/// </summary>
	public static int Rand(int min, int max)
	{
		return Util.random.Next(min, max);
	}

	/// <summary>
	/// True the first time a key is asked for in this session, false after.
	/// </summary>
	public static bool DoOnce(string key)
	{
		return Util.done.Add(key);
	}

	/// <summary>
	/// True for numbers, bools, chars and strings.
	/// </summary>
	public static bool isPrimitive(this object value)
	{
		return value != null && (value.GetType().IsPrimitive || value is string || value is decimal);
	}

	/// <summary>
	/// A duration as "1d 2h", "2h 5m" or "5m"; seconds show under a minute, or always with
	/// showSeconds; clock gives "01:02:03" (hours may pass 24).
	/// </summary>
	public static string FormatTime(double seconds, bool showSeconds = false, bool clock = false)
	{
		TimeSpan span = TimeSpan.FromSeconds(Math.Max(0, Math.Floor(seconds)));
		if (clock)
		{
			return string.Format("{0:00}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);
		}
		List<string> parts = new List<string>();
		if (span.Days > 0)
		{
			parts.Add(span.Days + "d");
		}
		if (span.Hours > 0)
		{
			parts.Add(span.Hours + "h");
		}
		if (span.Minutes > 0 && span.Days == 0)
		{
			parts.Add(span.Minutes + "m");
		}
		if ((showSeconds || span.TotalMinutes < 1) && span.TotalHours < 1)
		{
			parts.Add(span.Seconds + "s");
		}
		return string.Join(" ", parts.ToArray());
	}

	/// <summary>
	/// How long ago a time (ms since the epoch, server clock) was, as FormatTime gives it.
	/// </summary>
	public static string FormatActiveTime(long milliseconds)
	{
		return Util.FormatTime((ServiceLocator.time.gameTime - milliseconds) / 1000.0);
	}

	/// <summary>
	/// A time (ms since the epoch) as local "MM/dd HH:mm".
	/// </summary>
	public static string FormatChatTime(double milliseconds)
	{
		return DateTimeOffset.FromUnixTimeMilliseconds((long)milliseconds).ToLocalTime().ToString("MM/dd HH:mm", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// "RRGGBB" or "RRGGBBAA", with or without '#'.
	/// </summary>
	public static Color HexToColor(string hex)
	{
		hex = hex.TrimStart('#');
		byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		byte a = hex.Length >= 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) : (byte)255;
		return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
	}

	private static float[] ParseFloats(string text)
	{
		return Array.ConvertAll(text.Split(','), part => float.Parse(part.Trim(), CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// "x,y" or "x,y,z".
	/// </summary>
	public static Vector3 ParseVector3FromConfig(string text)
	{
		float[] v = Util.ParseFloats(text);
		return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0);
	}

	/// <summary>
	/// "r,g,b" or "r,g,b,a", each 0 to 1.
	/// </summary>
	public static Color ParseColorFromConfig(string text)
	{
		float[] v = Util.ParseFloats(text);
		return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1);
	}

	/// <summary>
	/// Resolves a target token against the player: "&lt;INITIALHERO&gt;"/"&lt;SECONDHERO&gt;" give that
	/// hero's template; "&lt;PLAYERHOMELV0&gt;", "&lt;SECONDARYHOMELV0&gt;", "&lt;TERTIARYHOMELV0&gt;" the
	/// first-level house of the initial hero's, the second hero's and the remaining primary
	/// attribute; "&lt;PLAYERTRAINHOMEET&gt;" the initial hero's house family. Anything else is
	/// returned as it is.
	/// </summary>
	public static string ParseTarget(string target)
	{
		if (string.IsNullOrEmpty(target) || target[0] != '<' || GameState.Player == null)
		{
			return target;
		}
		Player player = GameState.Player;
		List<string> houses = new List<string> { Util.HouseOf(player.InitialHero), Util.HouseOf(player.SecondHero) };
		switch (target)
		{
		case "<INITIALHERO>": return Util.TemplateOf(player.InitialHero);
		case "<SECONDHERO>": return Util.TemplateOf(player.SecondHero);
		case "<PLAYERHOMELV0>": return "e_building_house_" + houses[0] + "_train_00";
		case "<SECONDARYHOMELV0>": return "e_building_house_" + houses[1] + "_train_00";
		case "<PLAYERTRAINHOMEET>": return "e_building_house_" + houses[0] + "_train_base";
		case "<TERTIARYHOMELV0>":
			foreach (string house in new string[] { "str", "agi", "int" })
			{
				if (!houses.Contains(house))
				{
					return "e_building_house_" + house + "_train_00";
				}
			}
			break;
		}
		return target;
	}

	private static string TemplateOf(string heroId)
	{
		EntityPersistentData hero;
		return heroId != null && GameState.Player.Heroes.TryGetValue(heroId, out hero) ? hero.EntityTemplateId : null;
	}

	private static string HouseOf(string heroId)
	{
		GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(Util.TemplateOf(heroId), true);
		StatisticsComponent stats = template == null ? null : template.GetComponent<StatisticsComponent>();
		switch (stats == null ? null : stats.PrimaryAttribute)
		{
		case StatisticsComponent.STAT_STRENGTH: return "str";
		case StatisticsComponent.STAT_AGILITY: return "agi";
		case StatisticsComponent.STAT_INTELLECT: return "int";
		}
		return null;
	}

	/// <summary>
	/// A hero offered with parameters (e.g. "Level": "5"): "Level 5 Bard", or the class name alone.
	/// </summary>
	public static string DescribeHero(string entityTemplateId, Dictionary<string, object> heroParams)
	{
		string name = JB.GetEntityFriendlyName(entityTemplateId);
		object level;
		if (heroParams != null && heroParams.TryGetValue("Level", out level))
		{
			return JB.LocWithParams("hero_level_label", Hash.Create("level", level.ToString(), "class", name));
		}
		return name;
	}

	/// <summary>
	/// Higher level first, then by template and entity id.
	/// </summary>
	public static int HeroSort(EntityPersistentData x, EntityPersistentData y)
	{
		int levelX = x.Stats != null ? x.Stats.Level : 0;
		int levelY = y.Stats != null ? y.Stats.Level : 0;
		if (levelX != levelY)
		{
			return levelY.CompareTo(levelX);
		}
		int byTemplate = string.CompareOrdinal(x.EntityTemplateId, y.EntityTemplateId);
		return byTemplate != 0 ? byTemplate : string.CompareOrdinal(x.EntityId, y.EntityId);
	}

	public static int HeroSortReverse(EntityPersistentData x, EntityPersistentData y)
	{
		return Util.HeroSort(y, x);
	}

	/// <summary>
	/// HeroSort of the player's heroes by id; unknown ids go last.
	/// </summary>
	public static int HeroSortById(string x, string y)
	{
		EntityPersistentData heroX;
		EntityPersistentData heroY;
		bool hasX = GameState.Player.Heroes.TryGetValue(x, out heroX);
		bool hasY = GameState.Player.Heroes.TryGetValue(y, out heroY);
		if (hasX && hasY)
		{
			return Util.HeroSort(heroX, heroY);
		}
		return hasY.CompareTo(hasX);
	}

	/// <summary>
	/// How an opponent compares: "easy" under 80% of my power, "hard" over 120%, else "even".
	/// </summary>
	public static string GetQuality(int myPower, int theirPower)
	{
		if (theirPower < myPower * 0.8)
		{
			return "easy";
		}
		return theirPower > myPower * 1.2 ? "hard" : "even";
	}

	/// <summary>
	/// The summed power of the player's heroes.
	/// </summary>
	public static int CalculateTotalPower(Player player, Map map)
	{
		return Util.PowerOf(player.Heroes.Values);
	}

	/// <summary>
	/// The summed power of heroes, by their templates' stats.
	/// </summary>
	public static int PowerOf(IEnumerable<EntityPersistentData> heroes)
	{
		double power = 0;
		foreach (EntityPersistentData hero in heroes)
		{
			GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(hero.EntityTemplateId, true);
			StatisticsComponent stats = template == null ? null : template.GetComponent<StatisticsComponent>();
			if (stats != null)
			{
				power += stats.GetPower(hero);
			}
		}
		return (int)power;
	}
}
