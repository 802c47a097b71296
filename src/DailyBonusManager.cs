using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The daily bonus: one entry of the month's schedule a day, in order. Counters kept:
/// "daily_bonus_days" (bonuses claimed) and "daily_bonus_last_day" (server day of the last claim).
/// Found as ServiceLocator.DailyBonusManager.
/// </summary>
public class DailyBonusManager
{
	public const string DAYS_CLAIMED = "daily_bonus_days";
	public const string LAST_DAY = "daily_bonus_last_day";

	/// <summary>
	/// The schedule of the bonus template (tag "dailybonus") for this month, else the first one.
	/// </summary>
	public List<DailyBonusElement> GetDailyBonuses()
	{
		string month = this.ServerDate.ToString("MMMM", CultureInfo.InvariantCulture);
		DailyBonusComponent found = null;
		foreach (GameObject go in ServiceLocator.EntityTemplates.Index.GetEntitiesByTag("dailybonus"))
		{
			DailyBonusComponent bonus = go.GetComponent<DailyBonusComponent>();
			if (bonus != null && (found == null || bonus.Month == month))
			{
				found = bonus;
			}
		}
		return found != null ? found.Schedule : new List<DailyBonusElement>();
	}

	protected DateTime ServerDate
	{
		get { return DateTimeOffset.FromUnixTimeMilliseconds((long)ServiceLocator.time.projectedServerTimeInMilliseconds).UtcDateTime; }
	}

	protected int Today
	{
		get { return (int)(ServiceLocator.time.projectedServerTimeInMilliseconds / 86400000d); }
	}

	public bool CanClaimToday()
	{
		return this.GetDailyBonuses().Count > 0 && GameState.Player.GetCounterValue(LAST_DAY) < this.Today;
	}

	/// <summary>
	/// Index in the schedule of today's bonus (the next one after those claimed).
	/// </summary>
	public int TodayIndex()
	{
		int count = this.GetDailyBonuses().Count;
		return count == 0 ? -1 : GameState.Player.GetCounterValue(DAYS_CLAIMED) % count;
	}

	/// <summary>
	/// Grants today's bonus (a resource, or a hero at its starting level) here and on the server;
	/// null when it was already claimed today.
	/// </summary>
	public DailyBonusElement ClaimToday()
	{
		if (!this.CanClaimToday())
		{
			return null;
		}
		DailyBonusElement element = this.GetDailyBonuses()[this.TodayIndex()];
		EntityPersistentData hero = null;
		if (element.IsHero())
		{
			GameObject entity = ServiceLocator.EntityTemplates.createEntityByName(element.Key);
			hero = entity.GetData();
			hero.Initialize(entity);
			UnityEngine.Object.Destroy(entity);
			hero.Stats.XP = ServiceLocator.GrowthCurveManager.GetXpRequiredForHeroLevel(element.Params.StartingLevel);
			hero.Stats.EvolveLevel = element.Params.EvolveLevel;
			hero.Stats.EquipmentLevel = element.Params.EquipmentLevel;
			GameState.Player.Heroes[hero.EntityId] = hero;
		}
		else
		{
			GameState.Player.GrantResource(element.Key, element.Quantity);
		}
		GameState.Player.incrementCounter(DAYS_CLAIMED);
		GameState.Player.SetCounterValue(LAST_DAY, this.Today);
		new ClaimDailyBonusTransaction(this.Today, element, hero).queue();
		return element;
	}
}
