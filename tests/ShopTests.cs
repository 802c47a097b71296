/*
 * Exercises the shop, build and offer popups opened from the town HUD: tab switching, buying
 * builders, crates, chests, refills, shields and gem packs, placing bought buildings, and the
 * out-of-gems and out-of-gold paths. Each test logs a fixture user in, taps UI objects by path
 * with the local Tap, and steps frames until the change shows in the HUD or in the player's
 * resources. A purchase counts as kept once its purchased_ counter reaches 1 and a new login,
 * which reloads the player from the server, shows the same values. From the values asserted below,
 * u1 starts with 5200 coins and 120 gems.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ShopTests
{
	// A tap as the host sends it, then a few frames.
	private static void Tap(GameObject go, string path = null)
	{
		(path == null ? go : go.transform.Find(path).gameObject).SendMessage("OnClick");
		// Three engine steps follow every click, so asserts read the UI a few frames after it. A
		// path that names no child makes Find return null, and the test fails with an exception.
		for (int i = 0; i < 3; i++)
		{
			Engine.Step();
		}
	}

	// The town after the player's login, and its HUD.
	private static TownHUD StartTown(GameServerFixture f, string userId, string token)
	{
		f.StartAs(userId, token);
		// The HUD is found by type in the scene, so a single TownHUD is expected.
		return Object.FindObjectOfType<TownHUD>();
	}

	private static string[] Entries(ShopPopup shop, string category)
	{
		// Entry names come from each UIDragScrollView under the category's panel, in hierarchy
		// order, which is the shelf order asserted.
		return shop.ScrollPanels[category].GetComponentsInChildren<UIDragScrollView>().Select(e => e.name).ToArray();
	}

	[Fact]
	public void ShopTabsSwitchShelvesAndTheShopClosesAndReopens()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			TownHUD hud = StartTown(f, "u1", "t-aldric");
			Tap(hud.gameObject, "ShopButton");
			ShopPopup shop = ServiceLocator.UIManager.GetPopup<ShopPopup>();
			// The HUD's premium button is disabled while the shop is open and comes back once the
			// shop has closed.
			Assert.False(hud.PremiumButton.isEnabled);
			Tap(shop.gameObject, "Tabs0");
			// A second tap on the same tab leaves it on instead of toggling it off.
			Tap(shop.gameObject, "Tabs0");
			Assert.False(shop.ScrollPanels["Resources"].gameObject.activeInHierarchy);
			// The tabs are one group: the tapped one stays on, alone, with its highlight.
			Assert.Equal(new[] { true, false, false }, shop.Tabs.Select(t => t.value));
			Assert.Equal(new[] { true, false, false }, shop.ActiveTabs.Select(s => s.gameObject.activeSelf));
			Assert.Equal(new[] { "Treasure", "Resources", "Gems" }, shop.TabLabels.Select(l => l.text));
			Assert.Equal(new[] { "ShopFront_e_lto_starter", "Shop_e_shop_builder", "Shop_e_shop_collection_01", "Shop_e_shop_collection_02", "Shop_e_shop_shield_1d" }, Entries(shop, "Treasure"));

			Tap(shop.gameObject, "CloseButton");
			// Closing is not immediate, so stepping waits until the UI manager no longer returns
			// the shop.
			GameServerFixture.StepUntil(() => ServiceLocator.UIManager.GetPopup<ShopPopup>() == null);
			Assert.True(hud.PremiumButton.isEnabled);
			Tap(hud.gameObject, "ShopButton");
			shop = ServiceLocator.UIManager.GetPopup<ShopPopup>();
			// The reopened shop builds its other shelves too, here the two Resources entries.
			Assert.Equal(new[] { "Shop_e_shop_refill_archon", "Shop_e_shop_supply_crate" }, Entries(shop, "Resources"));
		}
	}

	[Fact]
	public void BuilderIsBoughtFromTheTreasureTabAndKept()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			TownHUD hud = StartTown(f, "u1", "t-aldric");
			Tap(hud.gameObject, "ShopButton");
			ShopPopup shop = ServiceLocator.UIManager.GetPopup<ShopPopup>();
			Tap(shop.gameObject, "Tabs0");
			Tap(shop.gameObject, "TreasureShelf/Grid/Shop_e_shop_builder/BuyButton");
			// The builder costs 300 coins (5200 down to 4900) and raises the builders to 3/3. The
			// HUD labels update after some frames, and the shop has closed by then.
			GameServerFixture.StepUntil(() => hud.BuildersLabel.text == "3/3" && hud.CoinLabel.text == "4,900");
			Assert.Null(ServiceLocator.UIManager.GetPopup<ShopPopup>());

			GameServerFixture.StepUntil(() => GameState.Player.GetCounterValue("purchased_e_shop_builder") == 1);
			// A second StartAs logs in again and reloads the player, so these balances are the
			// ones the server stored.
			f.StartAs("u1", "t-aldric");
			Assert.Equal(3, GameState.Player.GetResourceValue("e_resource_builders"));
			Assert.Equal(4900, GameState.Player.GetResourceValue("e_resource_coin"));
		}
	}

	[Fact]
	public void SupplyCrateRollIsShownAndKept()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			TownHUD hud = StartTown(f, "u1", "t-aldric");
			Tap(hud.gameObject, "ShopButton");
			ShopPopup shop = ServiceLocator.UIManager.GetPopup<ShopPopup>();
			// The refill entry found now is compared below with the one present after the roll.
			ResourceRefillShopItemEntry refill = shop.ScrollPanels["Resources"].GetComponentInChildren<ResourceRefillShopItemEntry>();
			Tap(shop.gameObject, "ResourcesShelf/Grid/Shop_e_shop_supply_crate/BuyButton");
			ShopResultsPopup results = null;
			GameServerFixture.StepUntil(() => (results = ServiceLocator.UIManager.GetPopup<ShopResultsPopup>()) != null);
			// The results label holds one of three possible rolls; the test takes whichever came
			// and follows it through the reload.
			string roll = results.ResultsLabel.text.Trim();
			Assert.Contains(roll, new[] { "150 Gold", "120 Food", "60 Archon" });
			// The shelf is built anew: the refill offers the room the roll left.
			Assert.NotSame(refill, shop.ScrollPanels["Resources"].GetComponentInChildren<ResourceRefillShopItemEntry>());
			Assert.Equal("Get " + (1000 - GameState.Player.GetResourceValue("e_resource_upgradematerials")) + " Archon", shop.ScrollPanels["Resources"].GetComponentInChildren<ResourceRefillShopItemEntry>().ItemDescription.text);

			f.StartAs("u1", "t-aldric");
			Player p = GameState.Player;
			// Each roll raises one resource to a known value after the reload: coins to 5300 (5200
			// plus 150), food to 1920, or materials to 700. If none matches, the string "nothing
			// kept" fails the comparison.
			Assert.Equal(roll, p.GetResourceValue("e_resource_coin") == 5300 ? "150 Gold" : p.GetResourceValue("e_resource_food") == 1920 ? "120 Food" : p.GetResourceValue("e_resource_upgradematerials") == 700 ? "60 Archon" : "nothing kept");
		}
	}

	[Fact]
	public void TreasureChestIsTakenFreeIsNotifiedAtPauseAndComesBackAfterItsRegenTime()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			TownHUD hud = StartTown(f, "u1", "t-aldric");
			// u1 starts with two free items on the HUD badge, and taking the chest lowers it to 1.
			Assert.Equal("2", hud.FreeItemsAvailableLabel.text);
			Tap(hud.gameObject, "ShopButton");
			ShopPopup shop = ServiceLocator.UIManager.GetPopup<ShopPopup>();
			Tap(shop.gameObject, "Tabs0");
			Tap(shop.gameObject, "TreasureShelf/Grid/Shop_e_shop_collection_01/BuyButton");
			ShopResultsPopup results = null;
			GameServerFixture.StepUntil(() => (results = ServiceLocator.UIManager.GetPopup<ShopResultsPopup>()) != null);
			Assert.Contains(results.ResultsLabel.text.Trim(), new[] { "200 Gold", "150 Food" });
			Assert.Equal("1", hud.FreeItemsAvailableLabel.text);
			// Pausing schedules the Android local notifications. The one for the chest must be due
			// in at most 14400 s, four hours, and the lower bound of 14390 allows a few seconds to
			// pass after the purchase.
			ServiceLocator.MainGame.gameObject.SendMessage("OnApplicationPause", true);
			Assert.Contains(Prime31.EtceteraAndroid.Scheduled.Values, n => n.subtitle == "A treasure is ready to open" && n.secondsFromNow > 14390 && n.secondsFromNow <= 14400);
			// Resuming ends the pause so the test can keep stepping.
			ServiceLocator.MainGame.gameObject.SendMessage("OnApplicationPause", false);

			GameServerFixture.StepUntil(() => GameState.Player.GetCounterValue("purchased_e_shop_collection_01") == 1);
			f.StartAs("u1", "t-aldric");
			Assert.Equal("1", ServiceLocator.UIManager.TownHUD.FreeItemsAvailableLabel.text);
			// Four hours later by the server's clock, the chest is back.
			f.Server.ClockOffsetMs = 14400000;
			f.StartAs("u1", "t-aldric");
			Assert.Equal("2", ServiceLocator.UIManager.TownHUD.FreeItemsAvailableLabel.text);
		}
	}

	[Fact]
	public void RefillPricedByTheLoginsExperimentAndShortOfGemsOpensTheOutOfGemsPopupAndItsGemShelf()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			TownHUD hud = StartTown(f, "u3", "t-corwin");
			// The premium button opens the same shop popup, and Tabs1 selects the Resources shelf.
			Tap(hud.gameObject, "PremiumButton");
			ShopPopup shop = ServiceLocator.UIManager.GetPopup<ShopPopup>();
			Tap(shop.gameObject, "Tabs1");
			// Corwin's experiment from the login prices materials at 0.05 gems a unit: 500 units to fill.
			Assert.Equal("25", shop.ScrollPanels["Resources"].GetComponentInChildren<ResourceRefillShopItemEntry>().ItemPrice.text);
			// u3 has fewer than 25 gems (5, checked below), so buying opens the out-of-gems popup
			// instead of spending.
			Tap(shop.gameObject, "ResourcesShelf/Grid/Shop_e_shop_refill_archon/BuyButton");
			OutOfPremiumPopup outOfGems = ServiceLocator.UIManager.GetPopup<OutOfPremiumPopup>();
			Assert.Equal("Not enough gems", outOfGems.Header.text);
			Tap(outOfGems.gameObject, "GreenButton");
			// The green button switches the still open shop to the Gems shelf, and no gems are
			// spent.
			Assert.True(shop.ScrollPanels["Gems"].gameObject.activeInHierarchy);
			Assert.Equal(5, GameState.Player.GetResourceValue("e_resource_premium"));
		}
	}

	[Fact]
	public void GoldBoughtWithGemsForABuildingCostsWhatThePlayerSawAfterALogin()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			TownHUD hud = StartTown(f, "u4", "t-dorran");
			Tap(hud.gameObject, "BuildButton");
			Tap(ServiceLocator.UIManager.GetPopup<Valteren.UI.View.BuildPopup>().gameObject, "BuildingsShelf/Grid/Shop_e_building_watchtower_01/BuyButton");
			OutOfResourcePopupBehavior gold = ServiceLocator.UIManager.GetPopup<OutOfResourcePopupBehavior>();
			// The watchtower is 500 gold short, and the popup prices that gold at 3 gems.
			Assert.Equal(("500", "3"), (gold.ResourceDeltaLabels[0].text, gold.CostLabel.text));
			Tap(gold.gameObject, "BuyButton");
			MapScene map = (MapScene)ServiceLocator.SceneManager.GetActiveScene();
			// Confirming the placement buys the missing gold and builds the tower, leaving 7 of
			// the 10 gems.
			Tap(map.Placement, "Confirm");
			Assert.Equal(7, GameState.Player.GetResourceValue("e_resource_premium"));

			GameServerFixture.StepUntil(() => GameState.Player.GetCounterValue("purchased_e_building_watchtower_01") == 1);
			f.StartAs("u4", "t-dorran");
			// After the reload coins are at 0, so the 500 gold bought all went to the tower, and
			// the town holds two watchtowers.
			Assert.Equal((7, 0), (GameState.Player.GetResourceValue("e_resource_premium"), GameState.Player.GetResourceValue("e_resource_coin")));
			Assert.Equal(2, GameState.Map.GetFixturesByEntityTemplateId("e_building_watchtower_01").Count);
		}
	}

	[Fact]
	public void BoughtBuildingIsPlacedOnTheChosenTileOrCancelledUnpaid()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			TownHUD hud = StartTown(f, "u1", "t-aldric");
			MapScene map = (MapScene)ServiceLocator.SceneManager.GetActiveScene();
			Tap(hud.gameObject, "BuildButton");
			Tap(ServiceLocator.UIManager.GetPopup<Valteren.UI.View.BuildPopup>().gameObject, "BuildingsShelf/Grid/Shop_e_building_coinvault_01/BuyButton");
			// Cancelling drops the placement and spends nothing, so coins stay at 5200.
			Tap(map.Placement, "Cancel");
			Assert.Null(map.Placement);
			Assert.Equal(5200, GameState.Player.GetResourceValue("e_resource_coin"));

			Tap(hud.gameObject, "BuildButton");
			Tap(ServiceLocator.UIManager.GetPopup<Valteren.UI.View.BuildPopup>().gameObject, "BuildingsShelf/Grid/Shop_e_building_coinvault_01/BuyButton");
			// The first free 2x2 spot is beside the 3x3 guildhall at (0, 0); Up takes the next free spot that way.
			Assert.Equal("Gold Vault (3, 0)", map.Placement.transform.Find("Tile").GetComponent<UILabel>().text);
			Tap(map.Placement, "Up");
			Assert.Equal("Gold Vault (3, 4)", map.Placement.transform.Find("Tile").GetComponent<UILabel>().text);
			// Confirming charges the vault's 500 coins (5200 to 4700) and shows the new building,
			// found by its entity id, with a level 1 label.
			Tap(map.Placement, "Confirm");
			Assert.Equal(4700, GameState.Player.GetResourceValue("e_resource_coin"));
			Assert.Equal("Gold Vault Level 1", map.FixtureContainer.transform.Find(GameState.Map.GetFixturesByEntityTemplateId("e_building_coinvault_01").Single(v => v.Fixture.XPos == 3).EntityId).GetComponent<UILabel>().text);

			GameServerFixture.StepUntil(() => GameState.Player.GetCounterValue("purchased_e_building_coinvault_01") == 1);
			f.StartAs("u1", "t-aldric");
			// The other gold vault sits at x 12, so the one elsewhere is the new vault, on the
			// tile chosen with Up.
			EntityPersistentData placed = GameState.Map.GetFixturesByEntityTemplateId("e_building_coinvault_01").Single(v => v.Fixture.XPos != 12);
			Assert.Equal((3, 4), (placed.Fixture.XPos, placed.Fixture.YPos));
			Assert.Equal(4700, GameState.Player.GetResourceValue("e_resource_coin"));
		}
	}

	[Fact]
	public void LockedBuildingShowsItsUnlockPrompt()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			// A new device: a new player, with no guildhall level yet.
			GameState.Player = null;
			// With the player cleared, a new MainGame starts the game without StartAs, and
			// stepping waits until it has created a player.
			new GameObject("MainGame").AddComponent<MainGame>();
			GameServerFixture.StepUntil(() => GameState.Player != null);
			Tap(Object.FindObjectOfType<TownHUD>().gameObject, "BuildButton");
			ShopItemEntry tower = ServiceLocator.UIManager.GetPopup<Valteren.UI.View.BuildPopup>().ScrollPanels["Buildings"].GetComponentsInChildren<ShopItemEntry>().First();
			// The first building on the shelf shows its unlock panel with the guildhall text, and
			// its Buy button starts no placement.
			Assert.True(tower.UnlockRoot.activeSelf);
			Assert.Equal("Upgrade your guildhall to level 2", tower.UnlockLabel.text);
			Tap(tower.gameObject, "BuyButton");
			Assert.Null(((MapScene)ServiceLocator.SceneManager.GetActiveScene()).Placement);
		}
	}

	[Fact]
	public void OfferFromTheHudIconWithTheStoreUnpaidGrantsNothing()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			TownHUD hud = StartTown(f, "u1", "t-aldric");
			Tap(hud.gameObject, "LTORootGO/LTOIconRootGO");
			LTODetailsPopup offer = ServiceLocator.UIManager.GetPopup<LTODetailsPopup>();
			Assert.Equal(("The Starter Pack", "x500 Gems", "$4.99"), (offer.TitleLabel.text, offer.ContentsLabel.text, offer.PriceLabel.text));
			Tap(offer.gameObject, "BuyButton");
			// While the store does not mark purchases as paid, buying changes nothing: gems stay
			// at 120 and the offer is still current. The next login confirms the server granted
			// nothing.
			Assert.Equal(120, GameState.Player.GetResourceValue("e_resource_premium"));
			Assert.NotNull(ServiceLocator.LtoManager.CurrentOffer);

			f.StartAs("u1", "t-aldric");
			Assert.Equal(120, GameState.Player.GetResourceValue("e_resource_premium"));
		}
	}

	[Fact]
	public void GemPackFromTheGemTabIsGrantedOnlyWhenPaidAndByTheServer()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			TownHUD hud = StartTown(f, "u1", "t-aldric");
			Tap(hud.gameObject, "PremiumButton");
			ShopPopup shop = ServiceLocator.UIManager.GetPopup<ShopPopup>();
			// Assert.Single checks that the Gems shelf holds exactly one pack and returns that
			// pack.
			Valteren.UI.View.IapShopItemEntry pack = Assert.Single(shop.ScrollPanels["Gems"].GetComponentsInChildren<Valteren.UI.View.IapShopItemEntry>());
			Assert.Equal("$0.99", pack.LineItem1Text.text);
			Tap(pack.gameObject, "BuyButton");
			Assert.Equal(120, GameState.Player.GetResourceValue("e_resource_premium"));

			// The finally block resets the static TestPurchasesPaid flag even if the tap throws,
			// so it does not carry into later tests.
			try
			{
				Soomla.Store.SoomlaStore.TestPurchasesPaid = true;
				Tap(pack.gameObject, "BuyButton");
			}
			finally
			{
				Soomla.Store.SoomlaStore.TestPurchasesPaid = false;
			}
			// The paid pack adds 100 gems, 120 to 220, and the shop's gem label follows on a later
			// frame.
			GameServerFixture.StepUntil(() => GameState.Player.GetResourceValue("e_resource_premium") == 220);
			GameServerFixture.StepUntil(() => shop.Gems.text == "220");
			f.StartAs("u1", "t-aldric");
			Assert.Equal(220, GameState.Player.GetResourceValue("e_resource_premium"));
		}
	}

	[Fact]
	public void ResourceRefillIsBoughtWithGems()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			TownHUD hud = StartTown(f, "u1", "t-aldric");
			Tap(hud.gameObject, "ShopButton");
			ShopPopup shop = ServiceLocator.UIManager.GetPopup<ShopPopup>();
			ResourceRefillShopItemEntry refill = Assert.Single(shop.ScrollPanels["Resources"].GetComponentsInChildren<ResourceRefillShopItemEntry>());
			// 400 materials short of the cap at 0.02 gems a unit.
			Assert.Equal("8", refill.ItemPrice.text);
			// Buying asks for confirmation in a OneButtonPopup. Its green button spends 8 gems
			// (120 to 112) and fills materials to the cap of 1000.
			Tap(refill.gameObject, "BuyButton");
			Tap(ServiceLocator.UIManager.GetPopup<OneButtonPopup>().gameObject, "GreenButton");
			Assert.Equal(1000, GameState.Player.GetResourceValue("e_resource_upgradematerials"));
			// The filled materials are still 1000 after the purchase counter reaches 1.
			GameServerFixture.StepUntil(() => GameState.Player.GetCounterValue("purchased_e_shop_refill_archon") == 1);
			Assert.Equal(1000, GameState.Player.GetResourceValue("e_resource_upgradematerials"));
			Assert.Equal(112, GameState.Player.GetResourceValue("e_resource_premium"));
		}
	}

	[Fact]
	public void ShieldIsBoughtWithGemsAndKeptByTheServer()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			TownHUD hud = StartTown(f, "u1", "t-aldric");
			Tap(hud.gameObject, "ShopButton");
			ShopPopup shop = ServiceLocator.UIManager.GetPopup<ShopPopup>();
			Tap(shop.gameObject, "Tabs0");
			ShieldShopItemEntry shield = Assert.Single(shop.ScrollPanels["Treasure"].GetComponentsInChildren<ShieldShopItemEntry>());
			// The one-day shield costs 20 gems, taking the balance from 120 to 100.
			Assert.Equal("20", shield.ItemPrice.text);
			Tap(shield.gameObject, "BuyButton");
			Tap(ServiceLocator.UIManager.GetPopup<OneButtonPopup>().gameObject, "GreenButton");
			Assert.Equal(100, GameState.Player.GetResourceValue("e_resource_premium"));
			GameServerFixture.StepUntil(() => GameState.Player.GetCounterValue("purchased_e_shop_shield_1d") == 1);
			// The shield then has one day, 86400 s, left, less up to 10 s spent stepping.
			Assert.InRange(GameState.Player.ShieldTimeRemaining, 86390, 86400);
			Assert.Equal(100, GameState.Player.GetResourceValue("e_resource_premium"));

			// Attacking while shielded warns first.
			Tap(hud.gameObject, "PvpButton");
			Assert.Equal("Your shield is up", ServiceLocator.UIManager.GetPopup<ShieldActivePopup>().Title.text);
		}
	}
}
