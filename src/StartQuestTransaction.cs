/// <summary>
/// Starts a quest with its heroes at its start time (seconds); the server checks that time against
/// its own, and the caller has added the quest locally.
/// </summary>
public class StartQuestTransaction : BaseTransaction
{
	public StartQuestTransaction(EntityPersistentData quest)
	{
		this.Args["entityId"] = quest.EntityId;
		this.Args["entityTemplateId"] = quest.EntityTemplateId;
		this.Args["heroes"] = quest.Quest.Heroes.ToArray();
		this.Args["startTime"] = quest.Quest.StartTime;
	}
}
