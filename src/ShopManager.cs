using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Buys shop items (soft currency, gem refills, shields, buildings), through the server. Found as
/// ServiceLocator.ShopManager.
/// </summary>
public class ShopManager
{
	public delegate void CompleteCallback(IPurchaseResult result);

	/// <summary>
	/// Spends the item's "Purchase" cost (its ShopComponent) and asks the server to buy it; the
	/// callback hears the server's answer, with what the server rolled for the item (a crate's
	/// Items). A player short of the cost buys nothing.
	/// </summary>
	public void PurchaseItem(string entityId, CompleteCallback callback)
	{
		ShopPurchaseResults result = new ShopPurchaseResults { EntityId = entityId };
		GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(entityId);
		ShopComponent shop = template.GetComponent<ShopComponent>();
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
		// The item's OnSuccess resource grants (a builder) come with it, here and on the server.
		TriggerComponent triggers = template.GetComponent<TriggerComponent>();
		Dictionary<string, int> grants = new Dictionary<string, int>();
		foreach (KeyValuePair<string, double> grant in ServiceLocator.TriggerManager.GetGrants(triggers == null ? null : triggers.GetTriggersByKey("OnSuccess")))
		{
			grants[grant.Key] = (int)grant.Value;
			GameState.Player.GrantResource(grant.Key, grant.Value);
		}
		PurchaseItemTransaction transaction = new PurchaseItemTransaction(entityId, cost, "refill", grants);
		transaction.SuccessCallback = t => { result.Successful = true; result.Items = ((PurchaseItemTransaction)t).Items; callback(result); };
		transaction.ErrorCallback = t => { result.Message = t.ErrorMessage; callback(result); };
		transaction.queue();
	}

	/// <summary>
	/// Pays refillCost gems for refillAmount of the resource (the gems and the refill change here and
	/// on the server).
	/// </summary>
	public void PurchaseResourceRefill(string entityId, string resourceName, int refillAmount, int refillCost)
	{
		this.Buy(entityId, new Dictionary<string, int> { { HeroManager.PREMIUM, refillCost } }, "refill", new Dictionary<string, int> { { resourceName, refillAmount } });
	}

	/// <summary>
	/// Pays the item's "Purchase" cost for a shield of amount seconds, added to any shield still up.
	/// </summary>
	public void PurchaseShield(string entityId, double amount)
	{
		ShopComponent shop = ServiceLocator.EntityTemplates.getEntityTemplateByName(entityId).GetComponent<ShopComponent>();
		Player player = GameState.Player;
		double now = ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0;
		if (this.Buy(entityId, shop.ShopRequirements.GetConsumeAmounts("Purchase"), "shieldSeconds", amount))
		{
			player.ShieldEndTime = Math.Max(player.ShieldEndTime, now) + amount;
		}
	}

	/// <summary>
	/// Pays the building's "Purchase" cost and puts it on the town's map at tile (x, y), here and on
	/// the server; null when the player is short.
	/// </summary>
	public EntityPersistentData PurchaseBuilding(string entityTemplateId, int x, int y)
	{
		ShopComponent shop = ServiceLocator.EntityTemplates.getEntityTemplateByName(entityTemplateId).GetComponent<ShopComponent>();
		Dictionary<string, object> fixture = new Dictionary<string, object>
		{
			{ "EntityId", Guid.NewGuid().ToString("N") }, { "EntityTemplateId", entityTemplateId },
			{ "Fixture", new Dictionary<string, object> { { "XPos", x }, { "YPos", y } } }
		};
		if (!this.Buy(entityTemplateId, shop.ShopRequirements.GetConsumeAmounts("Purchase"), "fixture", fixture))
		{
			return null;
		}
		EntityPersistentData data = EntityPersistentData.FromServerData(fixture);
		GameState.Map.Fixtures[data.EntityId] = data;
		return data;
	}

	// Spends the cost locally and sends the purchase with its grant (nothing when the player is short).
	private bool Buy(string entityId, Dictionary<string, int> cost, string grantKey, object grant)
	{
		if (cost.Any(price => GameState.Player.GetResourceValue(price.Key) < price.Value))
		{
			ServiceLocator.UIManager.ShowFlyupText(JB.Loc("not_enough_resources"), FlyupTextBehavior.ERROR, "FlyupText");
			return false;
		}
		foreach (KeyValuePair<string, int> price in cost)
		{
			GameState.Player.GrantResource(price.Key, -price.Value);
		}
		Dictionary<string, int> refill = grant as Dictionary<string, int>;
		if (refill != null)
		{
			foreach (KeyValuePair<string, int> r in refill)
			{
				GameState.Player.GrantResource(r.Key, r.Value);
			}
		}
		new PurchaseItemTransaction(entityId, cost, grantKey, grant).queue();
		return true;
	}

	/// <summary>
	/// Shop items the player can take now for resources that come back by themselves: every cost
	/// of their "Purchase" set is a regenerating resource and the set passes.
	/// </summary>
	public int TotalRegenItemsCount()
	{
		int count = 0;
		foreach (GameObject template in ServiceLocator.EntityTemplates.Index.GetEntitiesByTag("shop"))
		{
			ShopComponent shop = template.GetComponent<ShopComponent>();
			Dictionary<string, int> cost = shop == null ? null : shop.ShopRequirements.GetConsumeAmounts("Purchase");
			if (cost != null && cost.Count > 0 && cost.Keys.All(ShopManager.Regenerates) && shop.ShopRequirements.Check("Purchase").Success)
			{
				count++;
			}
		}
		return count;
	}

	private static bool Regenerates(string resource)
	{
		GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(resource, true);
		ResourceComponent rc = template == null ? null : template.GetComponent<ResourceComponent>();
		return rc != null && rc.Regen;
	}

	/// <summary>
	/// Buildings of the build shop the player may still place: for each one its "Locked" set lets
	/// through, its owned limit (a capacity of 0 counts as 1) less those of its kind in the town.
	/// Buildings without a limit add nothing.
	/// </summary>
	public int TotalBuildingsAvailableForPlacement()
	{
		int total = 0;
		foreach (GameObject template in ServiceLocator.EntityTemplates.Index.GetEntitiesByTag("shop_Buildings"))
		{
			ShopComponent shop = template.GetComponent<ShopComponent>();
			if (shop == null || !shop.ShopRequirements.Check("Locked").Success)
			{
				continue;
			}
			int limit = Math.Max(1, shop.ShopRequirements.GetBuildingOwnedCapacity("Locked", null));
			if (limit != Int32.MaxValue)
			{
				total += Math.Max(0, limit - ShopManager.OwnedOfKind(template.GetEntityTemplateId()));
			}
		}
		return total;
	}

	/// <summary>
	/// Fixtures of the template or of a template with the same parent.
	/// </summary>
	private static int OwnedOfKind(string entityTemplateId)
	{
		string parent = ServiceLocator.EntityTemplates.getEntityTemplateByName(entityTemplateId).GetComponent<JuiceboxGameObjectComponent>().Inherits;
		int count = 0;
		foreach (EntityPersistentData fixture in GameState.Map.Fixtures.Values)
		{
			GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(fixture.EntityTemplateId, true);
			string fixtureParent = template == null ? null : template.GetComponent<JuiceboxGameObjectComponent>().Inherits;
			if (fixture.EntityTemplateId == entityTemplateId || (!string.IsNullOrEmpty(parent) && fixtureParent == parent))
			{
				count++;
			}
		}
		return count;
	}
}
