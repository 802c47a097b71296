using System.Collections.Generic;

/// <summary>
/// Reports what the player holds (wallet balances, inventory items, heroes) to analytics. Found as
/// ServiceLocator.InventoryReportingManager.
/// </summary>
public class InventoryReportingManager
{
	public void Report()
	{
		foreach (KeyValuePair<string, double> pair in GameState.Player.Wallet.Values)
		{
			ServiceLocator.Stats.Count("inventory", "wallet", pair.Key, pair.Value.ToString("0"));
		}
		foreach (InventoryItem item in GameState.Player.Inventory.Values.Values)
		{
			ServiceLocator.Stats.Count("inventory", "item", item.Resource, item.Quantity.ToString("0"));
		}
		ServiceLocator.Stats.Count("inventory", "heroes", GameState.Player.Heroes.Count.ToString());
	}
}
