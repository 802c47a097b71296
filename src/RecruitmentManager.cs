using System.Collections.Generic;

/// <summary>
/// Recruiting heroes at the portal buildings. Found as ServiceLocator.RecruitmentManager.
/// </summary>
public class RecruitmentManager
{
	/// <summary>
	/// Starts a recruit at the controller's building with the heroes (entity ids): spends the
	/// building's Recruit requirements and tells the server. False when the building already holds
	/// a recruit or the player can't pay.
	/// </summary>
	public bool StartRecruiting(InteractionController ic, string[] heroes)
	{
		EntityPersistentData building = ic.Data;
		RequirementCollection requirements = ServiceLocator.EntityTemplates.getEntityTemplateByName(building.EntityTemplateId).GetComponent<RecruitmentComponent>().RecruitRequirements;
		if ((building.Recruitment != null && building.Recruitment.HeroResult != null) || !requirements.Check("Recruit").Success)
		{
			return false;
		}
		Dictionary<string, int> cost = requirements.GetConsumeAmounts("Recruit");
		requirements.Process("Recruit");
		building.Recruitment = new RecruitmentData();
		building.Recruitment.Data = building;
		building.Recruitment.RecruitmentStartTime = (int)(ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0);
		new StartRecruitingTransaction(building, heroes, cost) { SuccessCallback = t => ic.RefreshChildInteractions() }.queue();
		if (ServiceLocator.UIManager != null && ServiceLocator.UIManager.TownHUD != null)
		{
			ServiceLocator.UIManager.TownHUD.SyncHUD(false);
		}
		return true;
	}

	/// <summary>
	/// Finishes the recruitment of the hero (its entity id) now for the gems its time left costs.
	/// </summary>
	public bool RushRecruit(string entityId)
	{
		EntityPersistentData building = ServiceLocator.HeroManager.GetHeroRecruitmentData(entityId);
		if (building == null)
		{
			return false;
		}
		RecruitmentComponent component = ServiceLocator.EntityTemplates.getEntityTemplateByName(building.EntityTemplateId).GetComponent<RecruitmentComponent>();
		int remaining = component.GetTimeRemaining(building);
		if (remaining <= 0 || !HeroManager.PayGemsForTime(remaining))
		{
			return false;
		}
		building.Recruitment.RecruitmentStartTime -= remaining;
		return true;
	}

	/// <summary>
	/// Names the hero (entity id) that the building recruited, here and on the server.
	/// </summary>
	public void NameHero(string buildingId, string entityId, string customName)
	{
		EntityPersistentData hero;
		if (GameState.Player.Heroes.TryGetValue(entityId, out hero) && hero.Stats != null)
		{
			hero.Stats.CustomName = customName;
		}
		new NameHeroTransaction(buildingId, entityId, customName).queue();
	}
}
