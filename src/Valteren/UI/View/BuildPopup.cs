
/*
 * Buildings shop popup: it always opens on the "Buildings" category with a low-pass slide-in
 * sound, and hides chat and the town HUD submenu while open. Closing restores chat and the submenu
 * and turns the low-pass off.
 */
namespace Valteren.UI.View
{
	public class BuildPopup : BaseShopPopup
	{
		public override void Setup(TownHUD HUD, string spotlightId = "", string defaultShopCategoryId = "", object[] shopParams = null)
		{
			// The category is fixed to "Buildings", so the caller's defaultShopCategoryId and
			// shopParams are not passed on.
			base.Setup(HUD, spotlightId, "Buildings", null);
			ServiceLocator.SoundManager.LowPass = true;
			ServiceLocator.SoundManager.SlideIn();
		}

		protected override void InitUI()
		{
			if (ServiceLocator.Chat != null)
			{
				ServiceLocator.Chat.HideView();
			}
			if (ServiceLocator.UIManager.TownHUD != null)
			{
				ServiceLocator.UIManager.TownHUD.HideSubmenu();
			}
			base.InitUI();
			int num = CategoryIds.Length;
			for (int i = 0; i < num; i++)
			{
				UIPanel uIPanel = Containers[i];
				uIPanel.SetRect(ServiceLocator.UIManager.ActiveWidth / 2, 50f, ServiceLocator.UIManager.ActiveWidth, 1200f);
			}
			if (ShopTitle != null)
			{
				ShopTitle.text = JB.Loc("shop_build_title");
			}
		}

		public override void PlayCloseAnim()
		{
			base.PlayCloseAnim();
			// Undoes the low-pass, chat and submenu changes made by Setup and InitUI.
			ServiceLocator.SoundManager.LowPass = false;
			if (ServiceLocator.Chat != null)
			{
				ServiceLocator.Chat.ShowView();
			}
			if (ServiceLocator.UIManager.TownHUD != null)
			{
				ServiceLocator.UIManager.TownHUD.ShowSubmenu();
			}
			ServiceLocator.SoundManager.SlideOut();
		}

		protected override void OpenShelf(string categoryId, bool refreshContent = false)
		{
			// Always asks the base to refresh shelf content, whatever the caller passed.
			base.OpenShelf(categoryId, true);
		}

		public override void OnOutOfResource()
		{
			// When the player lacks resources, the HUD opens the "Gems" shop instead.
			HUD.OnOpenShop("Gems");
		}
	}
}
