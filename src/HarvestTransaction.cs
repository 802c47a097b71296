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
		// What the harvest scored in the running events (EventManager.Track) goes with it.
		this.Args["eventResources"] = GameState.Player.EventResources;
	}
}
