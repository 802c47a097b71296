using System.Collections.Generic;

/// <summary>
/// Claims an inbox message: its grant, and the items an event message chose.
/// </summary>
public class ClaimInboxItemTransaction : BaseTransaction
{
	public ClaimInboxItemTransaction(string messageId, Dictionary<string, string> newItems)
	{
		this.Args["messageId"] = messageId;
		this.Args["newItems"] = newItems;
	}
}
