using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ShopTests
{
	[Fact]
	public void HeroListShowsThePlayersHeroes()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			YourHeroesPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<YourHeroesPopup>("YourHeroesPopup", true);
			popup.Init();
			Engine.Step();
			HeroPanel panel = Assert.Single(popup.ScrollPanel.GetComponentsInChildren<HeroPanel>());
			Assert.Equal("h1", panel.heroEntityId);
			Assert.Equal("Bard", panel.NameLabel.text);
			Assert.Equal("Level 6 Bard", panel.LevelLabel.text);
			HeroChiclet chiclet = panel.GetComponentInChildren<HeroChiclet>();
			Assert.Equal("Lv 6", chiclet.BannerLabel.text);
			Assert.True(chiclet.BlueBanner.activeSelf);
			Assert.Equal("hero_chiclet_base", chiclet.Base.spriteName);
		}
	}

	[Fact]
	public void FirstPlayHeroIsPickedNamedAndKeptByTheServer()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u3", "t-corwin");
			FTUEHeroSelectPopup picker = ServiceLocator.UIManager.OpenPopupImmediate<FTUEHeroSelectPopup>("FtueHeroSelectNewPopup", true);
			picker.StartSequence();
			picker.PickFighterMale();
			EntityPersistentData hero = GameState.Player.Heroes[GameState.Player.InitialHero];
			Assert.Equal("e_player_fighter_male", hero.EntityTemplateId);

			FTUENameHeroPopup naming = ServiceLocator.UIManager.OpenPopupImmediate<FTUENameHeroPopup>("FtueNameHeroPopup", true);
			naming.LabelIcons = new[] { new GameObject("Label").AddComponent<UISprite>() };
			naming.StarSprites = new[] { new GameObject("Star1"), new GameObject("Star2") };
			naming.Setup(hero);
			Assert.False(string.IsNullOrEmpty(naming.NameField.value));
			naming.NameField.value = "Edda Vane";
			naming.OnSubmitName();
			naming.CommitHeroSelect();
			Assert.Equal(1, GameState.Player.GetCounterValue("HouseOfStrengthUnlocked"));
			GameServerFixture.StepUntil(() => naming == null);
			Engine.Step();

			f.StartAs("u3", "t-corwin");
			EntityPersistentData kept = GameState.Player.Heroes[hero.EntityId];
			Assert.Equal("Edda Vane", kept.Stats.CustomName);
			Assert.Equal(hero.EntityId, GameState.Player.InitialHero);
		}
	}

	[Fact]
	public void SoftCurrencyPurchaseGoesThroughTheServer()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			IPurchaseResult result = null;
			ServiceLocator.ShopManager.PurchaseItem("e_shop_builder", r => result = r);
			Assert.Equal(4900, GameState.Player.GetResourceValue("e_resource_coin"));
			GameServerFixture.StepUntil(() => result != null);
			Assert.True(result.Successful);
			Assert.Equal(1, GameState.Player.GetCounterValue("purchased_e_shop_builder"));
			Assert.Equal(4900, GameState.Player.GetResourceValue("e_resource_coin"));
		}
	}

	[Fact]
	public void StorePurchaseUnpaidFailsAndGrantsNothing()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			InAppPurchaseComponent pack = Assert.Single(ServiceLocator.IAP.GetAvailablePurchases());
			int gems = GameState.Player.GetResourceValue("e_resource_premium");
			IPurchaseResult result = null;
			ServiceLocator.IAP.BeginPurchase(pack, "shop", "gems", r => result = r);
			Assert.False(result.Successful);
			Assert.True(result.Cancelled);
			Assert.Equal(gems, GameState.Player.GetResourceValue("e_resource_premium"));
		}
	}

	[Fact]
	public void ShopListsItemsByCategoryAndBuysWithGold()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			ShopPopup shop = ServiceLocator.UIManager.OpenPopupImmediate<ShopPopup>("ShopPopup", true);
			shop.TabLabels = new UILabel[0];
			shop.Setup(null, "", "Treasure", "hud", "shop_button");
			Assert.Equal("5,200", shop.Coins.text);
			SimpleShopItemEntry builder = shop.ScrollPanels["Treasure"].GetComponentsInChildren<SimpleShopItemEntry>().Single(e => e.name == "Shop_e_shop_builder");
			Assert.Equal("Shop_e_shop_builder", builder.name);
			Assert.Equal("300", builder.ItemPrice.text);

			builder.BuyButton.SendMessage("OnClick");
			Assert.Equal(4900, GameState.Player.GetResourceValue("e_resource_coin"));
			GameServerFixture.StepUntil(() => GameState.Player.GetCounterValue("purchased_e_shop_builder") == 1);
			Engine.Step();
			Assert.Equal("4,900", shop.Coins.text);

			shop.CurrentSelectedTab = "Resources";
			Assert.False(shop.Containers[0].gameObject.activeSelf);
			Assert.Equal(new[] { "Shop_e_shop_refill_archon", "Shop_e_shop_supply_crate" }, shop.ScrollPanels["Resources"].GetComponentsInChildren<SimpleShopItemEntry>().Select(e => e.name));
		}
	}

	[Fact]
	public void GemPackFromTheGemTabWithTheStoreUnpaidGrantsNothing()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			ServiceLocator.HUDUIRoot = new GameObject("UI Root (HUD)");
			f.StartAs("u1", "t-aldric");
			Object.FindObjectOfType<TownHUD>().OnOpenIap();
			ShopPopup shop = ServiceLocator.UIManager.GetPopup<ShopPopup>();
			Valteren.UI.View.IapShopItemEntry pack = Assert.Single(shop.ScrollPanels["Gems"].GetComponentsInChildren<Valteren.UI.View.IapShopItemEntry>());
			Assert.Equal("$0.99", pack.LineItem1Text.text);
			pack.GetComponentInChildren<UIButton>().SendMessage("OnClick");
			Engine.Step();
			Assert.Equal(120, GameState.Player.GetResourceValue("e_resource_premium"));
			Assert.Equal("120", shop.Gems.text);
		}
	}

	[Fact]
	public void ResourceRefillIsBoughtWithGems()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			ServiceLocator.HUDUIRoot = new GameObject("UI Root (HUD)");
			f.StartAs("u1", "t-aldric");
			Object.FindObjectOfType<TownHUD>().OnOpenShopResources();
			ShopPopup shop = ServiceLocator.UIManager.GetPopup<ShopPopup>();
			ResourceRefillShopItemEntry refill = Assert.Single(shop.ScrollPanels["Resources"].GetComponentsInChildren<ResourceRefillShopItemEntry>());
			int cost = int.Parse(refill.ItemPrice.text);
			Assert.True(cost > 0);
			refill.BuyButton.SendMessage("OnClick");
			ServiceLocator.UIManager.GetPopup<OneButtonPopup>().Confirm();
			Assert.Equal(1000, GameState.Player.GetResourceValue("e_resource_upgradematerials"));
			GameServerFixture.StepUntil(() => GameState.Player.GetCounterValue("purchased_e_shop_refill_archon") == 1);
			Assert.Equal(1000, GameState.Player.GetResourceValue("e_resource_upgradematerials"));
			Assert.Equal(120 - cost, GameState.Player.GetResourceValue("e_resource_premium"));
		}
	}

	[Fact]
	public void BuildingBoughtFromTheBuildPopupIsPlacedAndKeptByTheServer()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			ServiceLocator.HUDUIRoot = new GameObject("UI Root (HUD)");
			f.StartAs("u1", "t-aldric");
			Object.FindObjectOfType<TownHUD>().OnOpenBuild();
			Valteren.UI.View.BuildPopup build = ServiceLocator.UIManager.GetPopup<Valteren.UI.View.BuildPopup>();
			ShopItemEntry vault = Assert.Single(build.ScrollPanels["Buildings"].GetComponentsInChildren<ShopItemEntry>());
			Assert.Equal("1/2", vault.BuiltLabel.text);
			vault.Click();
			Assert.Equal(4700, GameState.Player.GetResourceValue("e_resource_coin"));
			// The server's reply replaces the map and wallet: the building is kept there.
			GameServerFixture.StepUntil(() => GameState.Player.GetCounterValue("purchased_e_building_coinvault_01") == 1);
			EntityPersistentData placed = GameState.Map.GetFixturesByEntityTemplateId("e_building_coinvault_01").Single(v => v.Fixture.XPos != 12);
			// The first free 2x2 spot, beside the 3x3 guildhall at (0, 0).
			Assert.Equal((3, 0), (placed.Fixture.XPos, placed.Fixture.YPos));
			Assert.Equal(4700, GameState.Player.GetResourceValue("e_resource_coin"));
		}
	}

	[Fact]
	public void ShieldIsBoughtWithGemsAndKeptByTheServer()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			ServiceLocator.HUDUIRoot = new GameObject("UI Root (HUD)");
			f.StartAs("u1", "t-aldric");
			Object.FindObjectOfType<TownHUD>().OnOpenShop("Treasure");
			ShopPopup shop = ServiceLocator.UIManager.GetPopup<ShopPopup>();
			ShieldShopItemEntry shield = Assert.Single(shop.ScrollPanels["Treasure"].GetComponentsInChildren<ShieldShopItemEntry>());
			Assert.Equal("20", shield.ItemPrice.text);
			shield.BuyButton.SendMessage("OnClick");
			ServiceLocator.UIManager.GetPopup<OneButtonPopup>().Confirm();
			Assert.Equal(100, GameState.Player.GetResourceValue("e_resource_premium"));
			GameServerFixture.StepUntil(() => GameState.Player.GetCounterValue("purchased_e_shop_shield_1d") == 1);
			Assert.InRange(GameState.Player.ShieldTimeRemaining, 86390, 86400);
			Assert.Equal(100, GameState.Player.GetResourceValue("e_resource_premium"));
		}
	}
}
