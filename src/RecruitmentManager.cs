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
		building.Recruitment.Heroes = new List<string>(heroes);
		new StartRecruitingTransaction(building, heroes, cost) { SuccessCallback = t => ic.RefreshChildInteractions() }.queue();
		if (ServiceLocator.UIManager != null && ServiceLocator.UIManager.TownHUD != null)
		{
			ServiceLocator.UIManager.TownHUD.SyncHUD(false);
		}
		return true;
	}

	/// <summary>
	/// Finishes the recruitment at the building (its entity id) now for the gems its time left
	/// costs.
	/// </summary>
	public bool RushRecruit(string entityId)
	{
		EntityPersistentData building;
		if (!GameState.Map.Fixtures.TryGetValue(entityId, out building) || building.Recruitment == null)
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
		new RushTransaction("recruit", entityId, remaining).queue();
		return true;
	}

	/// <summary>
	/// Moves the building's finished recruit into the roster, here and on the server, and shows it
	/// (RecruitSuccessPopup, where it is named); then offers to recruit with the same two heroes
	/// again. False while the recruit isn't done.
	/// </summary>
	public bool CollectRecruit(InteractionController ic)
	{
		EntityPersistentData building = ic.Data;
		RecruitmentComponent component = ServiceLocator.EntityTemplates.getEntityTemplateByName(building.EntityTemplateId).GetComponent<RecruitmentComponent>();
		if (building.Recruitment == null || building.Recruitment.HeroResult == null || component.GetTimeRemaining(building) > 0)
		{
			return false;
		}
		EntityPersistentData hero = building.Recruitment.HeroResult;
		List<string> parents = building.Recruitment.Heroes;
		GameState.Player.Heroes[hero.EntityId] = hero;
		building.Recruitment = null;
		new CollectRecruitTransaction(building.EntityId).queue();
		ic.RefreshChildInteractions();
		ServiceLocator.UIManager.OpenPopupImmediate<RecruitSuccessPopup>("RecruitSuccessPopup", true).Setup(building.EntityId, hero);
		if (parents.Count == 2)
		{
			ServiceLocator.UIManager.QueuePopup<RecruitAgainPopup>("RecruitAgainPopup", true).Init(ic, parents[0], parents[1]);
		}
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
