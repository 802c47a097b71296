using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Buys shop items with the player's soft currency, through the server. Found as
/// ServiceLocator.ShopManager.
/// </summary>
public class ShopManager
{
	public delegate void CompleteCallback(IPurchaseResult result);

	/// <summary>
	/// Spends the item's "Purchase" cost (its ShopComponent) and asks the server to buy it; the
	/// callback hears the server's answer. A player short of the cost buys nothing.
	/// </summary>
	public void PurchaseItem(string entityId, CompleteCallback callback)
	{
		ShopPurchaseResults result = new ShopPurchaseResults { EntityId = entityId };
		ShopComponent shop = ServiceLocator.EntityTemplates.getEntityTemplateByName(entityId).GetComponent<ShopComponent>();
		Dictionary<string, int> cost = shop.ShopRequirements.GetConsumeAmounts("Purchase");
		foreach (KeyValuePair<string, int> price in cost)
		{
			if (GameState.Player.GetResourceValue(price.Key) < price.Value)
			{
				result.Message = JB.Loc("not_enough_resources");
				callback(result);
				return;
			}
		}
		foreach (KeyValuePair<string, int> price in cost)
		{
			GameState.Player.GrantResource(price.Key, -price.Value);
		}
		PurchaseItemTransaction transaction = new PurchaseItemTransaction(entityId, cost);
		transaction.SuccessCallback = t => { result.Successful = true; callback(result); };
		transaction.ErrorCallback = t => { result.Message = t.ErrorMessage; callback(result); };
		transaction.queue();
	}
}
