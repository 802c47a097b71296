using UnityEngine;

/// <summary>
/// Where each hero is busy (on a quest, being recruited, in a hospital) and the banner that says
/// so. Found as ServiceLocator.HeroManager.
/// </summary>
public class HeroManager
{
	public const string PREMIUM = "e_resource_premium";

	/// <summary>
	/// The running quest the hero is on, or null.
	/// </summary>
	public EntityPersistentData GetHeroQuestData(string heroId)
	{
		foreach (EntityPersistentData quest in GameState.Player.Quests.Values)
		{
			if (quest.Quest != null && quest.Quest.Heroes.Contains(heroId))
			{
				return quest;
			}
		}
		return null;
	}

	/// <summary>
	/// The building recruiting the hero, or null.
	/// </summary>
	public EntityPersistentData GetHeroRecruitmentData(string heroId)
	{
		foreach (EntityPersistentData fixture in GameState.Map.Fixtures.Values)
		{
			if (fixture.Recruitment != null && fixture.Recruitment.Heroes.Contains(heroId))
			{
				return fixture;
			}
		}
		return null;
	}

	/// <summary>
	/// The hospital the hero lies in, or null.
	/// </summary>
	public EntityPersistentData GetHeroHospitalData(string heroId)
	{
		foreach (EntityPersistentData fixture in GameState.Map.Fixtures.Values)
		{
			if (fixture.Hospital != null && fixture.Hospital.HospitalBeds.ContainsKey(heroId))
			{
				return fixture;
			}
		}
		return null;
	}

	/// <summary>
	/// The player's heroes whose primary attribute is the type ("Strength", "Agility", "Intellect").
	/// </summary>
	public int GetTotalHeroesOfType(string type)
	{
		int count = 0;
		foreach (EntityPersistentData hero in GameState.Player.Heroes.Values)
		{
			GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(hero.EntityTemplateId, true);
			StatisticsComponent stats = template == null ? null : template.GetComponent<StatisticsComponent>();
			if (stats != null && stats.PrimaryAttribute == type)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// The player's heroes that are questing, being recruited or injured.
	/// </summary>
	public int GetTotalOccupiedHeroes()
	{
		int count = 0;
		foreach (string heroId in GameState.Player.Heroes.Keys)
		{
			if (!GameState.Player.IsHeroAvailable(heroId))
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// A busy hero gets the red banner with its status and a defender the shield icon (level-only
	/// mode skips both); any other hero the blue banner with its level, or "max" at its top level.
	/// </summary>
	public void SetHeroStatusLabel(string entityId, UILabel bannerLabel, GameObject blueBanner, GameObject redBanner, GameObject greyBanner, GameObject defendIcon, HeroLabelMode labelMode, bool atMaxLevel)
	{
		Player player = GameState.Player;
		string status = null;
		if (labelMode == HeroLabelMode.LevelAndBanner)
		{
			status = player.IsHeroInjured(entityId) ? "status_injured"
				: player.IsHeroQuesting(entityId) ? "status_questing"
				: player.IsHeroRecruiting(entityId) ? "status_recruiting" : null;
		}
		bool defending = status == null && labelMode == HeroLabelMode.LevelAndBanner && player.IsHeroDefending(entityId);
		// A hero not yet owned (one in an inbox message) has no level banner.
		EntityPersistentData hero;
		bool owned = player.Heroes.TryGetValue(entityId, out hero);
		bannerLabel.gameObject.SetActive(!defending && owned);
		bannerLabel.text = status != null ? JB.Loc(status)
			: atMaxLevel ? JB.Loc("status_max_level")
			: owned ? JB.LocWithParams("level_label", Hash.Create("level", hero.Stats.Level.ToString("N0"))) : "";
		redBanner.SetActive(status != null);
		blueBanner.SetActive(status == null && !defending && owned);
		if (greyBanner != null)
		{
			greyBanner.SetActive(false);
		}
		if (defendIcon != null)
		{
			defendIcon.SetActive(defending);
		}
	}

	/// <summary>
	/// Pays the gems that finish the seconds left now; false (and nothing paid) when the player has
	/// too few.
	/// </summary>
	public static bool PayGemsForTime(int seconds)
	{
		int cost = ServiceLocator.PremiumCurrencyManager.GetGemCostForResource(RushUtil.TIME_RESOURCE, seconds);
		if (GameState.Player.GetResourceValue(PREMIUM) < cost)
		{
			return false;
		}
		GameState.Player.GrantResource(PREMIUM, -cost);
		if (ServiceLocator.UIManager != null && ServiceLocator.UIManager.TownHUD != null)
		{
			ServiceLocator.UIManager.TownHUD.SyncHUD(false);
		}
		return true;
	}
}
