using System.Collections.Generic;

/// <summary>
/// A set of repeatable quests ("questcollection" tag) and when it is offered ("Visible").
/// </summary>
public class QuestCollectionComponent : BaseComponent
{
	public List<RepeatQuest> RepeatQuests;
	public RequirementCollection Requirements;

	public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
	{
		this.Requirements = new RequirementCollection();
		this.Requirements.Initialize(componentData.GetSubtree("Requirements"));
		base.InitializeComponent(entityName, componentData);
		this.RepeatQuests = this.RepeatQuests ?? new List<RepeatQuest>();
	}

	public bool ContainsQuest(string questEtID)
	{
		return this.RepeatQuests.Exists(quest => quest.Name == questEtID);
	}

	/// <summary>
	/// The quest's cool down, -1 when the collection lacks it.
	/// </summary>
	public int CoolDownInSeconds(string questEtID)
	{
		RepeatQuest quest = this.RepeatQuests.Find(q => q.Name == questEtID);
		return quest == null ? -1 : quest.CoolDown;
	}
}
