/// <summary>
/// Collects a building's harvest: the amount of the resource and the new harvest time; the caller
/// has granted it locally.
/// </summary>
public class HarvestTransaction : BaseTransaction
{
	public HarvestTransaction(string entityId, string resource, double amount, double lastHarvestTime)
	{
		this.Args["entityId"] = entityId;
		this.Args["resource"] = resource;
		this.Args["amount"] = amount;
		this.Args["lastHarvestTime"] = lastHarvestTime;
	}
}
