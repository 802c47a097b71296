using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the daily bonus schedule for the current month among the DailyBonusComponent templates
/// (a template without a month serves any month).
/// </summary>
public class DailyBonusManager
{
	public List<DailyBonusElement> GetDailyBonuses()
	{
		string month = DateTimeOffset.FromUnixTimeMilliseconds((long)ServiceLocator.time.serverAbsoluteTimeInMilliseconds).UtcDateTime.ToString("MMMM", System.Globalization.CultureInfo.InvariantCulture);
		List<DailyBonusElement> fallback = new List<DailyBonusElement>();
		foreach (GameObject template in ServiceLocator.EntityTemplates.Index.GetEntitiesByTag("dailybonus"))
		{
			DailyBonusComponent bonus = template.GetComponent<DailyBonusComponent>();
			if (bonus == null) continue;
			if (string.Equals(bonus.Month, month, StringComparison.OrdinalIgnoreCase)) return bonus.Schedule;
			if (string.IsNullOrEmpty(bonus.Month)) fallback = bonus.Schedule;
		}
		return fallback;
	}
}
