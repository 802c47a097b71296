using System.Collections.Generic;
using Soomla.Store;
using UnityEngine;

/// <summary>
/// The real-money packs (templates tagged "iap") and their purchase through the platform's store:
/// only a purchase the store reports paid, and the server then keeps, grants the pack's premium
/// currency. Found as ServiceLocator.IAP.
/// </summary>
public class IAPManager
{
	private InAppPurchaseComponent pending;
	private IAPCompleteCallback pendingCallback;

	public IAPManager()
	{
		StoreEvents.OnMarketPurchase = this.OnPaid;
		StoreEvents.OnMarketPurchaseCancelled = sku => this.Finish(sku, false);
	}

	public List<InAppPurchaseComponent> GetAvailablePurchases()
	{
		List<InAppPurchaseComponent> packs = new List<InAppPurchaseComponent>();
		foreach (GameObject template in ServiceLocator.EntityTemplates.Index.GetEntitiesByTag("iap"))
		{
			packs.Add(template.GetComponent<InAppPurchaseComponent>());
		}
		return packs;
	}

	/// <summary>
	/// offerId names the limited-time offer the pack is bought for, if any (for the stats).
	/// </summary>
	public void BeginPurchase(InAppPurchaseComponent pack, string source, string sourceId, IAPCompleteCallback callback, object extraData = null, string offerId = null)
	{
		this.pending = pack;
		this.pendingCallback = callback;
		ServiceLocator.Stats.Count("iap", "begin", pack.EntityTemplateId, source, sourceId, offerId);
		SoomlaStore.BuyMarketItem(pack.SkuName, source);
	}

	// A paid order goes to the server, which grants the pack; the purchase ends with its answer.
	private void OnPaid(string sku, string payload)
	{
		if (this.pending == null || this.pending.SkuName != sku)
		{
			return;
		}
		VerifyPurchaseTransaction transaction = new VerifyPurchaseTransaction(sku, System.Guid.NewGuid().ToString("N"), this.pending.PremiumCurrencyAmount);
		transaction.SuccessCallback = t => this.Finish(sku, ((VerifyPurchaseTransaction)t).Order.verified);
		transaction.ErrorCallback = t => this.Finish(sku, false);
		transaction.queue();
	}

	private void Finish(string sku, bool paid)
	{
		if (this.pending == null || this.pending.SkuName != sku)
		{
			return;
		}
		ShopPurchaseResults result = new ShopPurchaseResults { EntityId = this.pending.EntityTemplateId, Successful = paid, Cancelled = !paid };
		IAPCompleteCallback callback = this.pendingCallback;
		this.pending = null;
		this.pendingCallback = null;
		if (callback != null)
		{
			callback(result);
		}
	}
}
