/// <summary>
/// Moves a portal building's finished recruit into the player's heroes; the caller has moved it
/// locally.
/// </summary>
public class CollectRecruitTransaction : BaseTransaction
{
	public CollectRecruitTransaction(string buildingId)
	{
		this.Args["buildingId"] = buildingId;
	}
}
