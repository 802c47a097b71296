/// <summary>
/// Reports the player's resource balances to the stats service, one event per resource held.
/// </summary>
public class InventoryReportingManager
{
	public void Report()
	{
		foreach (var pair in GameState.Player.Wallet.Values)
		{
			ServiceLocator.Stats.Count("inventory", pair.Key, pair.Value.ToString());
		}
	}
}
