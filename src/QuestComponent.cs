using System.Collections.Generic;

/// <summary>
/// A quest: its mission and category, how long it runs (seconds), its tasks, and its
/// requirement sets ("Start", "Rush"...), and the resources it rewards.
/// </summary>
public class QuestComponent : BaseComponent
{
	public string Mission;
	public string QuestCategory;
	public int QuestDuration;
	public RequirementSet QuestTasks;
	public RequirementCollection Requirements;
	public Dictionary<string, double> Rewards;

	public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
	{
		this.Requirements = new RequirementCollection();
		this.Requirements.Initialize(componentData.GetSubtree("Requirements"));
		this.QuestTasks = new RequirementSet();
		this.QuestTasks.RequirementName = "QuestTasks";
		this.QuestTasks.Initialize(componentData.ContainsKey("QuestTasks") ? componentData["QuestTasks"] as List<object> : null);
		base.InitializeComponent(entityName, componentData);
	}

	/// <summary>
	/// Seconds until the running quest ends (its Quest data's start plus the duration); zero or
	/// less when it is done.
	/// </summary>
	public int GetTimeRemaining(EntityPersistentData questData, EntityPersistentData hero = null)
	{
		int now = (int)(ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0);
		return (questData.Quest != null ? questData.Quest.StartTime : now) + this.QuestDuration - now;
	}
}
