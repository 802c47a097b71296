/*
 * In-app purchase shop popup. Setup takes source and sourceId from shopParams and hides the bottom
 * HUD. The list is only built after the intro tween finishes, and Close is ignored until then;
 * after that, Close restores the bottom HUD and the premium button. Each entry reads source and
 * sourceId back through IShopPopup for its stats and purchase call.
 */
using Valteren.UI.View;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valteren.UI.View
{
	public class IapShopPopup : PopupBehavior, IShopPopup
	{
		public UIGrid ScrollPanel;
		public UIPanel ScrollContainer;
		protected TownHUD HUD;
		protected bool tweenComplete;
		[NonSerialized]
		public string source;
		public string sourceId;
		string IShopPopup.source { get { return source; } }
		string IShopPopup.sourceId { get { return sourceId; } }

		public void Setup(TownHUD HUD, string spotlightId = "", string defaultShopCategoryId = "", object[] shopParams = null)
		{
			// shopParams must hold exactly two strings, source then sourceId. Any other length
			// throws, and non-string elements fail the casts.
			if (shopParams == null || shopParams.Length != 2)
			{
				throw new Exception("Expected source and source id");
			}
			this.source = (string)shopParams[0];
			this.sourceId = (string)shopParams[1];
			base.UseStandardAnimations = false;
			base.RefocusOnBuilding = false;
			this.HUD = HUD;
			this.HUD.HideBottomHUD();

			ServiceLocator.UIManager.OnPopupReady(this);
		}

		public void OnOutOfResource()
		{
		}

		public void RedrawCurrentTab()
		{
		}

		public void OnIntroTweenComplete()
		{
			this.tweenComplete = true;
			this.OpenTreasureTab();
			this.ScrollContainer.GetComponent<UIScrollView>().Press(true);
		}

		public void OpenTreasureTab()
		{
			List<InAppPurchaseComponent> purchases = ServiceLocator.IAP.GetAvailablePurchases();
			ServiceLocator.Stats.Count("ui", "iap_open", string.Empty, this.source, this.sourceId, purchases.Count.ToString());

			foreach (var i in purchases)
			{
				GameObject entityTemplateByName = ServiceLocator.EntityTemplates.getEntityTemplateByName(i.EntityTemplateId);
				// Each available purchase gets its own "IapItem" prefab, named "Shop_" plus its
				// template id. Reposition then lays out all the children once.
				GameObject item = ServiceLocator.ResourceCache.FetchPrefabFromDisk("IapItem");
				item.GetComponent<IapShopItemEntry>().Init(i.EntityTemplateId, this);
				item.name = "Shop_" + i.EntityTemplateId;
				this.ScrollPanel.gameObject.AddChild(item);
				item.transform.localScale = Vector3.one;
			}
			this.ScrollPanel.Reposition();
		}

		override public void Close()
		{
			if (this.tweenComplete)
			{
				this.HUD.ShowBottomHUD();
				this.HUD.EnablePremiumButton();
				base.Close();
			}
		}
	}
}
