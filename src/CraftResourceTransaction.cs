/// <summary>
/// Crafts one item; the caller has spent the recipe and granted the item locally.
/// </summary>
public class CraftResourceTransaction : BaseTransaction
{
	public CraftResourceTransaction(string proposedEtID)
	{
		this.Args["proposedEtID"] = proposedEtID;
	}
}
