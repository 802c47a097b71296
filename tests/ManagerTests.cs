/*
 * Calls the barracks storage component and the gear manager directly instead of through the UI. A
 * queued admin lookup serves as a point to wait for before logging in again or ending.
 */
using System.Collections.Generic;
using Xunit;

public class ManagerTests
{
	private static void WaitForQueue()
	{
		// The lookup goes into the same transaction queue as earlier work. Stepping until its
		// callback fires gives that queue frames to reach it.
		bool done = false;
		new AdminFindScreenNameTransaction("brenna") { SuccessCallback = t => done = true }.queue();
		GameServerFixture.StepUntil(() => done);
	}

	[Fact]
	public void BarracksHousesMatchingHeroesUpToItsCapacity()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			StorageComponent barracks = ServiceLocator.EntityTemplates.getEntityTemplateByName("e_building_barracks_01").GetComponent<StorageComponent>();
			EntityPersistentData building = GameState.Map.Fixtures["f1"];
			// A fresh, initialised storage makes the barracks empty, whatever the loaded map held.
			building.Storage = new StorageData();
			building.Storage.Init();
			Assert.True(barracks.CanStore(building, "e_player_fighter_male"));
			Assert.False(barracks.CanStore(building, "e_hero_rogue_female"));

			barracks.StoreHero(building, "f2", "h1");
			// One hero fills it, so afterwards it refuses even a matching template.
			Assert.False(barracks.HasRoom(building));
			Assert.False(barracks.CanStore(building, "e_player_fighter_male"));
			Assert.Equal(1, GameState.Player.GetPlayerHistoryValue(AchievementManager.HEROES));

			WaitForQueue();
			GameState.Player = null;
			// The relog reads f1's residents and the hero's storage timestamp from the server.
			LoginManager.Login();
			GameServerFixture.StepUntil(() => GameState.Player != null);
			Assert.Contains("h1", GameState.Map.Fixtures["f1"].Storage.Residents);
			Assert.True(GameState.Player.Heroes["h1"].Stats.StorageTimestamp > 0);
		}
	}

	[Fact]
	public void CraftingGearSpendsTheRecipeAndAddsTheItem()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			Assert.True(ServiceLocator.GearManager.CanCraftGear("e_item_helm_01"));
			Assert.True(ServiceLocator.GearManager.CraftGear("e_item_helm_01"));
			Assert.Equal(600, GameState.Player.GetResourceValue("e_resource_upgradematerials"));
			Assert.Equal(1, GameState.Player.GetResourceValue("e_item_helm_01"));

			// 600 − 590 leaves 10 materials, below the helm's 40-material recipe, so crafting
			// fails and the helm count stays at 1.
			GameState.Player.GrantResource("e_resource_upgradematerials", -590);
			Assert.False(ServiceLocator.GearManager.CraftGear("e_item_helm_01"));
			Assert.Equal(1, GameState.Player.GetResourceValue("e_item_helm_01"));
			WaitForQueue();
		}
	}
}
