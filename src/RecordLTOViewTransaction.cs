/// <summary>
/// Records that the player was shown a limited-time offer.
/// </summary>
public class RecordLTOViewTransaction : BaseTransaction
{
	public RecordLTOViewTransaction(string id)
	{
		this.Args["id"] = id;
	}
}
