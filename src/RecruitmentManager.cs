/// <summary>
/// Recruiting heroes at the portal buildings. Found as ServiceLocator.RecruitmentManager.
/// </summary>
public class RecruitmentManager
{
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
