/*
 * Drives the town through a simulated server and engine frames. Most tests start a
 * GameServerFixture as a given player and town, then tap fixtures and popup buttons the way the
 * host does. They then log in again, so the assertions read the state the server sent back rather
 * than what the client predicted. A few tests skip the server and set up only the UI manager, the
 * server clock or hand-written server data, and these call Engine.Reset first. All of them share
 * the static ServiceLocator and GameState.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TownTests
{
	/// <summary>
	/// Builds the least a popup or flyup needs: a fresh engine, a resource cache, a HUD root and a
	/// UIManager on a new object. It returns the root so tests can search under it.
	/// </summary>
	private static GameObject SetUpUI()
	{
		Engine.Reset();
		ServiceLocator.ResourceCache = new ResourceCache();
		ServiceLocator.HUDUIRoot = new GameObject("UI Root (HUD)");
		ServiceLocator.UIManager = new GameObject("Game").AddComponent<UIManager>();
		return ServiceLocator.HUDUIRoot;
	}

	/// <summary>
	/// Keeps any GameTime already in the locator and sets its server clock in milliseconds,
	/// updating the timers both before and after the change.
	/// </summary>
	private static void SetServerTime(double ms)
	{
		ServiceLocator.time = ServiceLocator.time ?? new GameTime();
		ServiceLocator.time.updateTimers();
		ServiceLocator.time.serverAbsoluteTimeInMilliseconds = ms;
		ServiceLocator.time.updateTimers();
	}

	/// <summary>
	/// Finds a building's object by entity id under the active town's fixture container. The active
	/// scene must be a MapScene, and an id with no child throws on .gameObject.
	/// </summary>
	private static GameObject Fixture(string entityId)
	{
		return ((MapScene)ServiceLocator.SceneManager.GetActiveScene()).FixtureContainer.transform.Find(entityId).gameObject;
	}

	// A tap as the host sends it, then a few frames.
	private static void Tap(GameObject go, string path = null)
	{
		(path == null ? go : go.transform.Find(path).gameObject).SendMessage("OnClick");
		// Gives the click's effects three frames to show before the caller asserts.
		for (int i = 0; i < 3; i++)
		{
			Engine.Step();
		}
	}

	// Logs in again once the transactions sent so far are answered: the state is the server's.
	private static void LogInAgain()
	{
		bool done = false;
		// An admin transaction queued last; its success is taken as the point at which the earlier
		// transactions have been answered.
		new AdminFindScreenNameTransaction("brenna") { SuccessCallback = t => done = true }.queue();
		GameServerFixture.StepUntil(() => done);
		// Clearing the player makes the wait below end only when the new login's player arrives,
		// not on the old one.
		GameState.Player = null;
		LoginManager.Login();
		GameServerFixture.StepUntil(() => GameState.Player != null);
		// One more frame lets the scene and the HUD pick up the reloaded state.
		Engine.Step();
	}

	[Fact]
	public void AnUpgradeShowsOnTheHudAtOnceSurvivesALoginAndCompletes()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			TownHUD hud = ServiceLocator.UIManager.TownHUD;
			// The starting wallet for u1 is 5,200 coins, 640 materials and 120 gems.
			Assert.Equal("5,200", hud.CoinLabel.text);
			Assert.Equal("640", hud.MaterialLabel.text);
			Assert.Equal("120", hud.PremiumLabel.text);
			Assert.Equal("Aldric", hud.UserName.text);
			// The first tap opens the building's menu; the second taps its Upgrade entry.
			Tap(Fixture("f3"));
			Tap(Fixture("f3"), "Menu/Upgrade");
			// One of the two builders counts as busy as soon as the upgrade starts, before the
			// server answers.
			Assert.Equal("1/2", hud.BuildersLabel.text);
			// The upgrade costs 25 coins: 5,200 − 25 = 5,175.
			GameServerFixture.StepUntil(() => hud.CoinLabel.text == "5,175");
			LogInAgain();
			Assert.True(GameState.Map.Fixtures["f3"].Upgrade.IsUpgrading());
			Assert.Equal(5175, GameState.Player.GetResourceValue("e_resource_coin"));

			// Moves the server clock 61 seconds ahead, so the next login finds the upgrade
			// finished.
			f.Server.ClockOffsetMs = 61000;
			LogInAgain();
			Assert.Equal("e_building_house_str_train_01", GameState.Map.Fixtures["f3"].EntityTemplateId);
			// A third login checks that the finished upgrade is applied only once: the template
			// stays the same and the level stays at 2.
			LogInAgain();
			Assert.Equal("e_building_house_str_train_01", GameState.Map.Fixtures["f3"].EntityTemplateId);
			Assert.Equal(2, GameState.Map.Fixtures["f3"].Upgrade.UpgradeLevel);
		}
	}

	[Fact]
	public void ACancelledUpgradeRefundsHalfItsCostHereAndOnTheServer()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			Tap(Fixture("f3"));
			Tap(Fixture("f3"), "Menu/Upgrade");
			// Tapping Upgrade again on a building that is already upgrading asks whether to
			// cancel; the green button confirms.
			Tap(Fixture("f3"), "Menu/Upgrade");
			Tap(ServiceLocator.UIManager.GetPopup<OneButtonPopup>().gameObject, "GreenButton");
			LogInAgain();
			Assert.False(GameState.Map.Fixtures["f3"].Upgrade.IsUpgrading());
			// Half the cost comes back, rounded down: 5,200 − 25 + 12 = 5,187 coins, and 640 − 10
			// + 5 = 635 materials fit the same rule.
			Assert.Equal(5187, GameState.Player.GetResourceValue("e_resource_coin"));
			Assert.Equal(635, GameState.Player.GetResourceValue("e_resource_upgradematerials"));
		}
	}

	[Fact]
	public void WithNoFreeBuilderTheUpgradeRushesTheOtherForGems()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u3", "t-corwin");
			Tap(Fixture("f13"));
			// The upgrade of f13 takes the last free builder, so the upgrade of f14 finds none.
			Tap(Fixture("f13"), "Menu/Upgrade");
			Tap(Fixture("f14"));
			Tap(Fixture("f14"), "Menu/Upgrade");
			OutOfResourcePopupBehavior oor = ServiceLocator.UIManager.GetPopup<OutOfResourcePopupBehavior>();
			Assert.Equal("Buy the missing Archon  and finish Training House now with gems?", oor.BodyLabel.text);
			Tap(oor.gameObject, "BuyButton");
			LogInAgain();
			// Buying finishes f13 at once, which frees its builder for f14, and the gems spent
			// leave 3.
			Assert.Equal("e_building_house_str_train_01", GameState.Map.Fixtures["f13"].EntityTemplateId);
			Assert.True(GameState.Map.Fixtures["f14"].Upgrade.IsUpgrading());
			Assert.Equal(3, GameState.Player.GetResourceValue("e_resource_premium"));
		}
	}

	[Fact]
	public void ArrivalShowsTheMessageOfTheDayAndTheSignpostsGrantOnceAndASecondArrivalNeither()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u2", "t-brenna");
			// The signpost's narration comes first.
			GameServerFixture.StepUntil(() => ServiceLocator.UIManager.CurrentPopup is QuestNarrationPopup);
			Tap(((Component)ServiceLocator.UIManager.CurrentPopup).gameObject, "ContinueButton");
			OneButtonPopup popup = null;
			// The assignment inside the condition keeps the popup that was found on the frame the
			// wait ends.
			GameServerFixture.StepUntil(() => (popup = ServiceLocator.UIManager.GetPopup<OneButtonPopup>()) != null);
			Assert.Equal("Welcome back", popup.Header.text);
			Tap(popup.gameObject, "CloseButton");
			((MapScene)ServiceLocator.SceneManager.GetActiveScene()).ProcessAutoPopups();
			Assert.Null(ServiceLocator.UIManager.CurrentPopup);
			// The 8,050 coins include the signpost's grant.
			Assert.Equal("8,050", ServiceLocator.UIManager.TownHUD.CoinLabel.text);

			// On the same server within the message's 24 hours, she arrives to neither again.
			LogInAgain();
			f.StartAs("u2", "t-brenna");
			// Thirty frames give any popup time to appear before the check that none does.
			for (int i = 0; i < 30; i++)
			{
				Engine.Step();
			}
			Assert.Null(ServiceLocator.UIManager.CurrentPopup);
			Assert.Equal("8,050", ServiceLocator.UIManager.TownHUD.CoinLabel.text);
		}
	}

	[Fact]
	public void TheSubmenuGoesToTheBattleMapAndBack()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			TownHUD hud = ServiceLocator.UIManager.TownHUD;
			Tap(hud.gameObject, "Submenu");
			// The submenu label names the scene the next tap leads to: Town on the battle map,
			// Battle Map in the town.
			Assert.IsType<PvpMapScene>(ServiceLocator.SceneManager.GetActiveScene());
			Assert.Equal("Town", hud.Submenu.Label.text);
			Tap(hud.gameObject, "Submenu");
			Assert.IsType<MapScene>(ServiceLocator.SceneManager.GetActiveScene());
			Assert.Equal("Battle Map", hud.Submenu.Label.text);
			// After the return, f3 is found again under the town's fixture container.
			Assert.NotNull(Fixture("f3"));
		}
	}

	[Fact]
	public void TheGuildHallOpensTheGuildScreen()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			Tap(Fixture("f1"));
			// Tapping GuildManagement in f1's menu opens the guild popup.
			Tap(Fixture("f1"), "Menu/GuildManagement");
			Assert.NotNull(ServiceLocator.UIManager.GetPopup<GuildManagementPopup>());
		}
	}

	[Fact]
	public void DebrisIsClearedForItsCostAndStaysCleared()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			Tap(Fixture("f2"));
			Tap(Fixture("f2"), "Menu/Excavate");
			// Fixture would throw on a missing child, so Find is called directly and expected to
			// return null; the object is gone before the server answers.
			Assert.Null(((MapScene)ServiceLocator.SceneManager.GetActiveScene()).FixtureContainer.transform.Find("f2"));
			LogInAgain();
			Assert.False(GameState.Map.Fixtures.ContainsKey("f2"));
			// Clearing the debris cost 100 coins: 5,200 − 100 = 5,100.
			Assert.Equal(5100, GameState.Player.GetResourceValue("e_resource_coin"));
		}
	}

	[Fact]
	public void TheTownsHeroesWalkFromTileToTileAndTapToTheirMenu()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			MapRigsManager rigs = ((MapScene)ServiceLocator.SceneManager.GetActiveScene()).Rigs;
			JuiceboxCharacterController hero = rigs.ActiveRigs["h1"];
			// Waits for h1 to have a path, then for its position to differ from the one read here,
			// which shows the rig walked.
			GameServerFixture.StepUntil(() => rigs.RigPaths.ContainsKey("h1"));
			Vector3 start = hero.transform.position;
			GameServerFixture.StepUntil(() => hero.transform.position != start);
			Tap(hero.gameObject);
			// The hero's menu entry carries its name, level and class.
			Assert.Equal("Bard Level 6 Bard", hero.transform.Find("Menu/Rig").GetComponent<UILabel>().text);
			Tap(hero.gameObject, "Menu/Rig");
			Assert.Equal("Bard", ServiceLocator.UIManager.GetPopup<HeroDetailsPopup>().NameLabel.text);
		}
	}

	[Fact]
	public void StartShowsTheTownWithThePlayersBuildingsAndTheHud()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			MapScene town = (MapScene)ServiceLocator.SceneManager.GetActiveScene();
			Assert.True(town.gameObject.activeSelf);
			// Every fixture in the loaded map must have an object named by its entity id.
			foreach (string entityId in GameState.Map.Fixtures.Keys)
			{
				Assert.NotNull(town.FixtureContainer.transform.Find(entityId));
			}
			HUDSubmenu submenu = Object.FindObjectOfType<HUDSubmenu>();
			Assert.Equal("Battle Map", submenu.Label.text);
		}
	}

	[Fact]
	public void MiniFlyupRisesAndItsInstanceIsReused()
	{
		GameObject root = SetUpUI();
		// The rise of 80 is passed here; the second call below leaves it out.
		ServiceLocator.UIManager.ShowMiniFlyupText("+5", Color.green, root, Vector3.zero, 80f);
		MiniFlyupTextBehavior first = root.GetComponentInChildren<MiniFlyupTextBehavior>();
		Assert.Equal("+5", first.Text.text);
		// Steps until the flyup deactivates itself, with 600 frames as a bound.
		for (int i = 0; i < 600 && first.gameObject.activeInHierarchy; i++)
		{
			Engine.Step();
		}
		// Compared to one decimal place: the flyup ends 80 units up.
		Assert.Equal(80f, first.Flyup.transform.localPosition.y, 1);
		Assert.False(first.gameObject.activeInHierarchy);

		ServiceLocator.UIManager.ShowMiniFlyupText("-3", Color.red, root, Vector3.zero);
		MiniFlyupTextBehavior second = root.GetComponentInChildren<MiniFlyupTextBehavior>();
		// The same component is found again, so a finished flyup is reused rather than a new one
		// being made.
		Assert.Same(first, second);
		Assert.Equal("-3", second.Text.text);
	}

	[Fact]
	public void CountdownLabelShowsTheTimeLeftAndCallsBackAtTheEnd()
	{
		Engine.Reset();
		// The server clock starts at 1,000,000 ms.
		SetServerTime(1000000);
		TimerDisplay timer = new GameObject("Timer").AddComponent<TimerDisplay>();
		timer.TimerLabel = timer.gameObject.AddComponent<UILabel>();
		timer.PanicTime = 0;
		bool done = false;
		timer.OnCompleteCallback = () => done = true;
		timer.Init(90);
		// Before StartTimer runs, the label already shows the full 90 seconds.
		Assert.Equal(ServiceLocator.time.SecondsToDhmsFormat(90), timer.TimerLabel.text);
		timer.StartTimer();
		// After 30.5 s the label shows 59: 90 − 30.5 = 59.5, with the half second dropped.
		SetServerTime(1000000 + 30500);
		Engine.Step();
		Assert.Equal(ServiceLocator.time.SecondsToDhmsFormat(59), timer.TimerLabel.text);
		// 92 s is past the 90 s end, so the completion callback has run after one frame.
		SetServerTime(1000000 + 92000);
		Engine.Step();
		Assert.True(done);
	}

	[Fact]
	public void TappingABuildingOpensItsMenuAndItsEntriesAct()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			GameObject mine = Fixture("f4");
			int coin = GameState.Player.GetResourceValue("e_resource_coin");
			Tap(mine);
			Assert.True(mine.transform.Find("Menu").gameObject.activeSelf);
			// The mine holds 100 gold to collect.
			Assert.Equal("Collect 100 Gold", mine.transform.Find("Menu/Harvest").GetComponent<UILabel>().text);
			Tap(mine, "Menu/Harvest");
			Assert.Equal(coin + 100, GameState.Player.GetResourceValue("e_resource_coin"));
			LogInAgain();
			Assert.Equal(coin + 100, GameState.Player.GetResourceValue("e_resource_coin"));
			// After collecting and a fresh login, the mine holds nothing and the menu label shows
			// it.
			Assert.Equal("Collect 0 Gold", mine.transform.Find("Menu/Harvest").GetComponent<UILabel>().text);

			Tap(Fixture("f5"));
			// Tapping another building closes the first building's menu.
			Assert.False(mine.transform.Find("Menu").gameObject.activeSelf);
			// 2 of 6 unit slots are in use; the 6 matches the barracks' attack slots checked in
			// the next test.
			Assert.Equal("Units 2/6", Fixture("f5").transform.Find("Menu/PvpCrafting").GetComponent<UILabel>().text);
		}
	}

	[Fact]
	public void InfoPopupsShowBarracksSlotsAndCauldronRate()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			Tap(Fixture("f5"));
			Tap(Fixture("f5"), "Menu/Info");
			InfoPopup barracks = ServiceLocator.UIManager.GetPopup<BarracksInfoPopup>();
			Assert.Equal("Attack slots: 6", barracks.Capacity.text);
			Tap(barracks.gameObject, "CloseButton");
			// Closing leaves no popup, so the next Info opens fresh.
			Assert.Null(ServiceLocator.UIManager.CurrentPopup);

			Tap(Fixture("f6"));
			Tap(Fixture("f6"), "Menu/Info");
			Assert.Equal("Efficiency 3,000", ServiceLocator.UIManager.GetPopup<CauldronInfoPopup>().Capacity.text);
		}
	}

	[Fact]
	public void ConfirmDialogRunsItsCallbackOnConfirmOnly()
	{
		SetUpUI();
		OneButtonPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<OneButtonPopup>("DefaultPopup", true);
		CallbackTarget counter = new GameObject("Caller").AddComponent<CallbackTarget>();
		// The callback is given as a target and a method name; "Confirmed" must match
		// CallbackTarget's method.
		popup.Setup("Sell?", "Sure?", "Yes", counter, "Confirmed");
		// Closing dismisses the popup without running the callback.
		Tap(popup.gameObject, "CloseButton");
		Assert.Equal(0, counter.Count);
		Assert.Null(ServiceLocator.UIManager.CurrentPopup);

		popup = ServiceLocator.UIManager.OpenPopupImmediate<OneButtonPopup>("DefaultPopup", true);
		popup.Setup("Sell?", "Sure?", "Yes", counter, "Confirmed");
		Tap(popup.gameObject, "GreenButton");
		Assert.Equal(1, counter.Count);
		Assert.Null(ServiceLocator.UIManager.CurrentPopup);
	}

	[Fact]
	public void ShortOfAResourceThePlayerBuysTheMissingAmountWithGemsOrGoesToTheGemShop()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			CallbackTarget caller = new GameObject("Caller").AddComponent<CallbackTarget>();
			// The player is 100 materials short, and the popup offers them for gems.
			OutOfResourcePopupBehavior oor = ServiceLocator.UIManager.ShowOutOfResource(new Dictionary<string, int> { { "e_resource_upgradematerials", 100 } }, "test", "materials", caller, "Confirmed");
			Tap(oor.gameObject, "BuyButton");
			// 2 gems bought the 100 materials: 120 − 2 = 118 gems and 640 + 100 = 740 materials,
			// and the caller's method ran once.
			Assert.Equal(118, GameState.Player.GetResourceValue("e_resource_premium"));
			Assert.Equal(740, GameState.Player.GetResourceValue("e_resource_upgradematerials"));
			Assert.Equal(1, caller.Count);

			// When short of gems themselves, ShowOutOfResource returns null and the current popup
			// leads to the shop instead; the caller is not called again.
			Assert.Null(ServiceLocator.UIManager.ShowOutOfResource(new Dictionary<string, int> { { "e_resource_premium", 500 } }, "test", "gems", caller, "Confirmed"));
			Tap(ServiceLocator.UIManager.CurrentPopup.gameObject, "GreenButton");
			Assert.NotNull(ServiceLocator.UIManager.GetPopup<ShopPopup>());
			Assert.Equal(1, caller.Count);
		}
	}

	[Fact]
	public void BuyingAResourceWithGemsChargesThemHereAndOnTheServer()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			// 500 food cost 5 gems: 120 − 5 = 115 gems and 1,800 + 500 = 2,300 food.
			Assert.True(ServiceLocator.UIManager.ExchangeCurrency("e_resource_food", 500, null, null));
			Assert.Equal(115, GameState.Player.GetResourceValue("e_resource_premium"));
			Assert.Equal(2300, GameState.Player.GetResourceValue("e_resource_food"));
			// An amount the gems cannot cover returns false and charges nothing.
			Assert.False(ServiceLocator.UIManager.ExchangeCurrency("e_resource_food", 100000, null, null));
			Assert.Equal(115, GameState.Player.GetResourceValue("e_resource_premium"));

			// These are the steps of LogInAgain without its last frame; the server's copy must
			// match the client's.
			bool done = false;
			new AdminFindScreenNameTransaction("brenna") { SuccessCallback = t => done = true }.queue();
			GameServerFixture.StepUntil(() => done);
			GameState.Player = null;
			LoginManager.Login();
			GameServerFixture.StepUntil(() => GameState.Player != null);
			Assert.Equal(115, GameState.Player.GetResourceValue("e_resource_premium"));
			Assert.Equal(2300, GameState.Player.GetResourceValue("e_resource_food"));
		}
	}

	[Fact]
	public void HudTooltipNumbersComeFromTheTownsBuildingsHeroesAndStock()
	{
		Engine.Reset();
		// The clock is 1,000,000 s, given in ms. The LastHarvestTime values below read as seconds:
		// 125, 1,000 and 400 s earlier.
		SetServerTime(1000000 * 1000.0);
		MainGame.LoadGameData();
		ServiceLocator.HeroManager = new HeroManager();
		ServiceLocator.ShopManager = new ShopManager();
		Dictionary<string, object> reply = Json.Deserialize("{\"player\": {\"Wallet\": {\"e_resource_food\": 45}, \"Counters\": {\"GarrisonLevel\": 1}, \"Inventory\": [{\"InstanceId\": \"i1\", \"Name\": \"e_item_helm_01\", \"PersistentData\": {\"Resource\": {\"Quantity\": 1}}}],"
			+ " \"Heroes\": {\"h1\": {\"EntityId\": \"h1\", \"EntityTemplateId\": \"e_player_fighter_male\", \"Stats\": {}}, \"h2\": {\"EntityId\": \"h2\", \"EntityTemplateId\": \"e_hero_rogue_female\", \"Stats\": {}}},"
			+ " \"Quests\": {\"q1\": {\"EntityId\": \"q1\", \"EntityTemplateId\": \"e_quest\", \"Quest\": {\"Heroes\": [\"h2\"]}}}},"
			+ " \"map\": {\"Fixtures\": {\"m1\": {\"EntityId\": \"m1\", \"EntityTemplateId\": \"e_building_coinmine_01\", \"Harvest\": {\"LastHarvestTime\": 999875}},"
			+ " \"m2\": {\"EntityId\": \"m2\", \"EntityTemplateId\": \"e_building_coinmine_01\", \"Harvest\": {\"LastHarvestTime\": 999000}},"
			+ " \"f1\": {\"EntityId\": \"f1\", \"EntityTemplateId\": \"e_building_farm_01\", \"Harvest\": {\"LastHarvestTime\": 999600}}, \"v1\": {\"EntityId\": \"v1\", \"EntityTemplateId\": \"e_building_coinvault_01\"}}}}") as Dictionary<string, object>;
		GameState.Player = new Player();
		// The player and the map are loaded from the two subtrees of one reply.
		GameState.Player.loadFromServerData(reply.GetSubtree("player"));
		GameState.Map = new Map();
		GameState.Map.loadFromServerData(reply.GetSubtree("map"));
		Player player = GameState.Player;
		// One mine holds floor(0.5/s * 125 s), the other is full at 100; the farm 0.25/s * 400 s.
		Assert.Equal(162, player.GetResourceValueInProducers("e_resource_coin"));
		// Two mines at 0.5/s each: 2 × 0.5 × 3,600 = 3,600 coins an hour.
		Assert.Equal(3600, player.GetTotalResourceProductionRatePerHour("e_resource_coin"));
		Assert.Equal(100, player.GetResourceValueInProducers("e_resource_food"));
		// One farm at 0.25/s: 0.25 × 3,600 = 900 food an hour.
		Assert.Equal(900, player.GetTotalResourceProductionRatePerHour("e_resource_food"));
		Assert.Equal(300, player.GetTotalResourcesProtected("e_resource_coin"));
		Assert.Equal(100, player.GetTotalResourcesProtected("e_resource_upgradematerials"));
		Assert.Equal(4, player.GetNumberOfPVPMatchesAvailable());
		// The helm in the inventory counts as equippable gear.
		Assert.True(player.HasEquippableGear());
		// One of the two heroes counts as Agility, and h2, listed on quest q1, is the one occupied
		// hero.
		Assert.Equal(1, ServiceLocator.HeroManager.GetTotalHeroesOfType("Agility"));
		Assert.Equal(1, ServiceLocator.HeroManager.GetTotalOccupiedHeroes());
	}

	[Fact]
	public void TheHudHidesItsPartsAndShowsThemAgainUnlessBlocked()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			TownHUD hud = Object.FindObjectOfType<TownHUD>();
			hud.HideHud();
			Assert.False(hud.BottomHUDVisible);
			Assert.False(hud.TopLeftContainer.activeSelf);
			Assert.Equal(0f, hud.GetComponent<UIPanel>().alpha);
			// While BlockShow is set, ShowHud leaves the HUD hidden.
			hud.BlockShow = true;
			hud.ShowHud();
			Assert.False(hud.BottomHUDVisible);
			hud.BlockShow = false;
			hud.ShowHud();
			Assert.True(hud.BottomHUDVisible);
			Assert.True(hud.TopLeftContainer.activeSelf);
			Assert.Equal(1f, hud.GetComponent<UIPanel>().alpha);
		}
	}
}

/// <summary>
/// A MonoBehaviour that popups call back by the method name "Confirmed"; Count records how many
/// times they did.
/// </summary>
public class CallbackTarget : MonoBehaviour
{
	public int Count;

	public void Confirmed()
	{
		this.Count++;
	}
}
