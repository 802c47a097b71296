using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A building that recruits heroes, and what recruiting (and rushing it) requires.
/// </summary>
public class RecruitmentComponent : BaseComponent
{
	public RequirementCollection RecruitRequirements;

	public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
	{
		this.RecruitRequirements = new RequirementCollection();
		this.RecruitRequirements.Initialize(componentData.GetSubtree("RecruitRequirements"));
		base.InitializeComponent(entityName, componentData);
	}

	/// <summary>
	/// Seconds until the building's recruit is done: its start plus the recruited hero's
	/// RecruitmentTime; zero or less when done or when nothing is being recruited.
	/// </summary>
	public int GetTimeRemaining(EntityPersistentData buildingData, EntityPersistentData hero = null)
	{
		RecruitmentData recruitment = buildingData.Recruitment;
		if (recruitment == null || recruitment.HeroResult == null)
		{
			return 0;
		}
		GameObject heroTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(recruitment.HeroResult.EntityTemplateId);
		int now = (int)(ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0);
		return recruitment.RecruitmentStartTime + heroTemplate.GetComponent<StatisticsComponent>().RecruitmentTime - now;
	}
}
