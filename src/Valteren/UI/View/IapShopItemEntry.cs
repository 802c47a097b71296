/*
 * Row in the in-app purchase shop. Init fills the name and description from localization keys
 * built on the template id. When the template carries an InAppPurchaseComponent, Init also shows
 * the banner, the price and an icon loaded asynchronously. OnStartPurchase hands the purchase to
 * the IAP service with the shop's source and sourceId. OnPurchaseResults plays sounds, grants
 * contents through the trigger manager and redraws the shop on success, and records cancel and
 * failure as separate stats.
 */
using UnityEngine;

namespace Valteren.UI.View
{
	public class IapShopItemEntry : MonoBehaviour, IShopItemEntry
	{
		public UISprite Background;
		public GameObject IconContainer;
		public UILabel ItemName;
		public UILabel ItemDescription;
		public GameObject LineItem1IconContainer;
		public UILabel LineItem1Text;
		public GameObject LineItem2IconContainer;
		public UILabel LineItem2Text;
		protected string entityTemplateId;
		protected IShopPopup shop;
		protected bool isLocked;
		public GameObject BannerGO;
		public UILabel BannerLabel;

		public void Init(string entityId, IShopPopup caller)
		{
			this.entityTemplateId = entityId;
			this.shop = caller;
			// For an id "x" the keys are "x_title" and "x_desc".
			this.ItemName.text = JB.Loc(this.entityTemplateId + "_title");
			this.ItemDescription.text = JB.Loc(this.entityTemplateId + "_desc");

			// Fetch and display cost and icon units
			GameObject entityTemplateByName = ServiceLocator.EntityTemplates.getEntityTemplateByName(this.entityTemplateId);
			if (entityTemplateByName != null && entityTemplateByName.HasComponent<InAppPurchaseComponent>())
			{
				InAppPurchaseComponent component = entityTemplateByName.GetComponent<InAppPurchaseComponent>();

				// Grab the cached sku entry since this gameObject entry may not be returning updated currency info
				var skus = ServiceLocator.IAP.GetAvailablePurchases();
				// The first sku with the same SkuName replaces the template component, so price
				// and banner come from the IAP service's list. With no match, the template's own
				// values are used.
				foreach (var key in skus)
				{
					if (key.SkuName == component.SkuName)
					{
						component = key;
						break;
					}
				}

				if (!string.IsNullOrEmpty(component.BannerLoc))
				{
					this.BannerGO.SetActive(true);
					this.BannerLabel.text = JB.Loc(component.BannerLoc);
				}
				else
				{
					this.BannerGO.SetActive(false);
				}

				this.LineItem1Text.text = component.FormattedPrice.ToString();
				// The icon arrives in a callback; a null result leaves the container empty.
				ServiceLocator.ResourceCache.Create(component.IconName, this.IconContainer, delegate(GameObject go)
				{
					if (go != null)
					{
						this.IconContainer.AddChild(go);
						go.transform.localPosition = Vector3.zero;
						go.transform.localScale = Vector3.one;
						go.GetComponent<UIWidget>().depth = this.LineItem1Text.depth;
					}
				});
			}
		}

		public void OnStartPurchase(bool skipConfirm = false)
		{
			GameObject entityTemplateByName = ServiceLocator.EntityTemplates.getEntityTemplateByName(this.entityTemplateId);
			// Reads the template component again rather than the cached sku, so the logged MSRP is
			// the template's value.
			InAppPurchaseComponent cmp = entityTemplateByName.GetComponent<InAppPurchaseComponent>();
			ServiceLocator.Stats.Count("ui", "iap_start", this.entityTemplateId, this.shop.source, this.shop.sourceId, cmp.DefaultMSRP.ToString());

			ServiceLocator.IAP.BeginPurchase(cmp, this.shop.source, this.shop.sourceId, new IAPCompleteCallback(this.OnPurchaseResults));
		}

		public void OnPurchaseResults(IPurchaseResult result)
		{
			GameObject entityTemplateByName = ServiceLocator.EntityTemplates.getEntityTemplateByName(this.entityTemplateId);
			InAppPurchaseComponent component = entityTemplateByName.GetComponent<InAppPurchaseComponent>();
			GameLog.warn("purchaseCallback");
			if (result.Successful)
			{
				ServiceLocator.SoundManager.PlayClip("GM_purchase_gems_02");
				ServiceLocator.SoundManager.PlayClip("GM_collect_generic_item_01");
				ServiceLocator.Stats.Count("ui", "iap_complete", this.entityTemplateId, this.shop.source, this.shop.sourceId, component.DefaultMSRP.ToString());
				GameLog.warn("purchaseCallback Successful");
				if (entityTemplateByName != null && entityTemplateByName.HasComponent<InAppPurchaseComponent>())
				{
					// Contents are handed to the trigger manager under this row's template id.
					ServiceLocator.TriggerManager.TriggerAction(this.entityTemplateId, component.Contents);
				}

				// Shows a flyup for the component's PremiumCurrencyAmount. What RedrawCurrentTab
				// does depends on the shop; IapShopPopup's version does nothing.
				ServiceLocator.UIManager.ShowResourceFlyup("e_resource_premium", component.PremiumCurrencyAmount);
				shop.RedrawCurrentTab();
			}
			else if (result.Cancelled)
			{
				ServiceLocator.Stats.Count("ui", "iap_cancel", this.entityTemplateId, this.shop.source, this.shop.sourceId, component.DefaultMSRP.ToString());
			}
			else
			{
				ServiceLocator.Stats.Count("ui", "iap_fail", this.entityTemplateId, this.shop.source, this.shop.sourceId, component.DefaultMSRP.ToString());
			}
		}
	}
}
