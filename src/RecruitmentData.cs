using System.Collections.Generic;

/// <summary>
/// A recruitment in progress: its start (seconds), the heroes recruiting (entity ids) and the hero
/// it yields.
/// </summary>
public class RecruitmentData : BaseComponentPersistentData
{
	public int RecruitmentStartTime;
	public List<string> Heroes = new List<string>();
	public EntityPersistentData HeroResult;

	public override void LoadPersistentData(Dictionary<string, object> componentData, EntityPersistentData bag)
	{
		base.LoadPersistentData(componentData, bag);
		this.HeroResult = EntityPersistentData.FromServerData(componentData.GetSubtree("HeroResult"));
	}
}
