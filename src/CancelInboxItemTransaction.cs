/// <summary>
/// Drops an inbox message without claiming it.
/// </summary>
public class CancelInboxItemTransaction : BaseTransaction
{
	public CancelInboxItemTransaction(string messageId)
	{
		this.Args["messageId"] = messageId;
	}
}
