
/*
 * Shop entry for builders. It checks the purchase requirements, asks for confirmation when needed
 * and buys the item, then closes the shop and plays the post-purchase feedback from the popup's
 * cleanup handler.
 */
namespace Valteren.UI.View
{
	public class BuilderShopItemEntry : SimpleShopItemEntry
	{
		override public void OnStartPurchase(bool skipConfirm = false)
		{
			result = null;
			// A failed "Purchase" requirement check skips confirmation and goes straight to the
			// out-of-resource popup.
			var request = sc.ShopRequirements.Check("Purchase");
			if (request.Success)
			{
				if (!skipConfirm && IsConfirmRequired())
				{
					ShowConfirmPopup();
				}
				else
				{
					OnPurchaseConfirmed();
				}
			}
			else
			{
				ShowOutOfResourcePopup();
			}
		}

		override public void OnPurchaseConfirmed()
		{
			// Pause the town HUD while the purchase is processed
			ServiceLocator.UIManager.TownHUD.Pause();

			ServiceLocator.Stats.Count("ui", "shop_start", entityId);
			ServiceLocator.ShopManager.PurchaseItem(entityId, new ShopManager.CompleteCallback(OnPurchaseResults));
			((ShopPopup)shop).OnCleanup = delegate
			{
				// Show flyup text after a delay
				ServiceLocator.CoroutineEngine.SetTimeout(0.15f, delegate
				{
					ServiceLocator.UIManager.TownHUD.Resume();
					ServiceLocator.UIManager.TownHUD.SyncHUD(false);
					ServiceLocator.UIManager.ShowFlyupText(JB.LocWithParams("shop_builder_after_purchase", Hash.Create(new object[]
					{
						"item",
						JB.Loc(entityId + "_title")
					})), FlyupTextBehavior.DEFAULT, "FlyupText");
					TweenUtil.Pulse(ServiceLocator.UIManager.TownHUD.BuilderRoot, 1.2f, 0.25f, 0f, null, null, null, null, null);

					ServiceLocator.SoundManager.PlayClip("GM_UI_Building_Construction_Started_01");
				});
			};
			((ShopPopup)shop).Close();
		}

		override public void PlayOpenAnimation()
		{
			// No need to open, already open
		}

		/// <summary>
		/// Left empty so the base result handling does not run; the feedback comes from the cleanup
		/// handler instead.
		/// </summary>
		override public void OnPurchaseResults(IPurchaseResult result)
		{
		}
	}
}
