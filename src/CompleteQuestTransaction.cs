using System.Collections.Generic;

/// <summary>
/// Ends the player's quest (entity id) and grants its rewards; the caller has done both locally.
/// </summary>
public class CompleteQuestTransaction : BaseTransaction
{
	public CompleteQuestTransaction(string entityId, string entityTemplateId, Dictionary<string, double> rewards)
	{
		this.Args["entityId"] = entityId;
		this.Args["entityTemplateId"] = entityTemplateId;
		this.Args["rewards"] = rewards ?? new Dictionary<string, double>();
	}
}
