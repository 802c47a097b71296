using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ExperimentTests
{
	[Fact]
	public void ExperimentRateFromTheLoginPricesTheRefill()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			// Corwin's experiment prices materials at 0.05 gems a unit (0.02 otherwise): 500 units to fill.
			f.StartAs("u3", "t-corwin");
			Object.FindObjectOfType<TownHUD>().OnOpenShopResources();
			ShopPopup shop = ServiceLocator.UIManager.GetPopup<ShopPopup>();
			ResourceRefillShopItemEntry refill = Assert.Single(shop.ScrollPanels["Resources"].GetComponentsInChildren<ResourceRefillShopItemEntry>());
			Assert.Equal("25", refill.ItemPrice.text);
		}
	}
}
