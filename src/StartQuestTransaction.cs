/// <summary>
/// Starts a quest with its heroes; the server keeps it from its own time, and the caller has added
/// it locally.
/// </summary>
public class StartQuestTransaction : BaseTransaction
{
	public StartQuestTransaction(EntityPersistentData quest)
	{
		this.Args["entityId"] = quest.EntityId;
		this.Args["entityTemplateId"] = quest.EntityTemplateId;
		this.Args["heroes"] = quest.Quest.Heroes.ToArray();
	}
}
