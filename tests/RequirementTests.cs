/*
 * Builds requirements of many types from dictionaries and checks, for each one, its test against
 * the player or map, how far it is from being met, its player-facing text and, for a resource
 * cost, its spending. SetUp resets the engine, fixes the server clock and loads game data with an
 * empty player and map, so every test starts from the same values. In the Delta values seen here,
 * the result is the required value minus what is held, so 0 means just met and a negative number
 * means a surplus.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class RequirementTests
{
	// 1,000,000 s after the epoch: Monday 1970-01-12, 13:46:40 UTC.
	private static void SetUp()
	{
		Engine.Reset();
		ServiceLocator.time = new GameTime();
		ServiceLocator.time.updateTimers();
		ServiceLocator.time.serverAbsoluteTimeInMilliseconds = 1000000 * 1000.0;
		ServiceLocator.time.updateTimers();
		MainGame.LoadGameData();
		GameState.Player = new Player();
		// An empty server dictionary gives the player's default balances, which the checks below
		// rely on: 500 coins and 50 gems, as the Delta values for coins and gems show.
		GameState.Player.loadFromServerData(new Dictionary<string, object>());
		GameState.Map = new Map();
	}

	private static Requirement Req(string type, string counter, string check, int value, string locKey = null)
	{
		// Requirement.Create builds the requirement from a single dictionary; Value is boxed as a
		// long, and LocKey is null unless a test passes one.
		return Requirement.Create(new Dictionary<string, object> { { "Type", type }, { "CounterName", counter }, { "CheckType", check }, { "Value", (long)value }, { "LocKey", locKey } });
	}

	[Fact]
	public void PlayerStateRequirementsCheckMeasureDescribeAndSpend()
	{
		SetUp();
		Player player = GameState.Player;
		player.GrantResource("e_resource_accountxp", 260);
		player.History["enemies_defeated"] = 20;
		player.AchievementsClaimed.Add("e_achievement_slayer_1");
		player.SetCounterValue("GuildhallLevel", 2);
		player.setFlag("tutorial_done", 1);

		Requirement level = Req("AccountLevelRequirement", null, ">=", 4);
		Assert.False(level.Check());
		// 260 account xp is one level short of level 4, so Delta is 1.
		Assert.Equal(1, level.Delta());
		Assert.Equal("Reach influence level 4", level.GetLocalizedString());

		Requirement history = Req("AchievementRequirement", "enemies_defeated", ">=", 50);
		Assert.False(history.Check());
		// 50 wanted minus the 20 recorded in History gives 30.
		Assert.Equal(30, history.Delta());

		Requirement claimed = Req("CompleteAchievementRequirement", "e_achievement_slayer_1", "==", 1);
		Assert.True(claimed.Check());
		Assert.Equal(0, claimed.Delta());

		Requirement guildhall = Req("CounterRequirement", "GuildhallLevel", ">=", 3);
		Assert.False(guildhall.Check());
		Assert.Equal(1, guildhall.Delta());
		Assert.Equal("Needs a level 3 guildhall", guildhall.GetLocalizedString());

		Requirement flag = Req("FlagRequirement", "tutorial_done", "==", 1);
		Assert.True(flag.Check());
		Assert.Equal(0, flag.Delta());
		// With no LocKey, the flag requirement falls back to this generic text.
		Assert.Equal("Requirement not met", flag.GetLocalizedString());

		Requirement gems = Req("ResourceRequirement", "e_resource_premium", ">=", 60);
		Assert.False(gems.Check());
		// 60 gems wanted against the default 50 gives 10.
		Assert.Equal(10, gems.Delta());

		Requirement monday = Req("DayOfWeekRequirement", "Monday", ">=", 13);
		Assert.True(monday.Check());
		// At 13:46:40 on a Monday an hour requirement of 13 is met, and Delta is 13:00 minus the
		// current time, that is -2800 s; hour 14 is not yet reached.
		Assert.Equal(-(46 * 60 + 40), monday.Delta());
		Assert.False(Req("DayOfWeekRequirement", "Monday", ">=", 14).Check());

		Requirement cost = Req("ConsumeResourceRequirement", "e_resource_coin", ">=", 200);
		Assert.True(cost.Check());
		// Wanting 200 of the default 500 coins gives -300; Process then spends the 200, leaving
		// 300, so a requirement of 301 fails.
		Assert.Equal(-300, cost.Delta());
		Assert.Equal("Needs 200 Gold", cost.GetLocalizedString());
		cost.Process();
		Assert.Equal(300, GameState.Player.GetResourceValue("e_resource_coin"));
		Assert.False(Req("ConsumeResourceRequirement", "e_resource_coin", ">=", 301).Check());
	}

	[Fact]
	public void FixtureHeroAndProgressRequirementsReadTheirExtraData()
	{
		SetUp();
		// Loads two fixtures: f1 at upgrade level 2, and f2 holding two stored imps.
		GameState.Map.loadFromServerData(new Dictionary<string, object> { { "Fixtures", new List<object> {
			new Dictionary<string, object> { { "EntityId", "f1" }, { "EntityTemplateId", "e_building_house_str_train_00" }, { "Upgrade", new Dictionary<string, object> { { "UpgradeLevel", 2L } } } },
			new Dictionary<string, object> { { "EntityId", "f2" }, { "EntityTemplateId", "e_building_warcollege" }, { "PvpCrafting", new Dictionary<string, object> { { "StoredUnits", new List<object> {
				new Dictionary<string, object> { { "EntityId", "u1" }, { "EntityTemplateId", "e_unit_imp" } },
				new Dictionary<string, object> { { "EntityId", "u2" }, { "EntityTemplateId", "e_unit_imp" } } } } } } } } } });

		Requirement building = Req("BuildingLevelRequirement", null, ">=", 3, "requirement_buildinglevel");
		// The level is read from the fixture named by BuildingID (2 of 3, Delta 1) or taken
		// directly from BuildingLevel (3, Delta 0).
		Assert.False(building.Check(new Dictionary<string, object> { { "BuildingID", "f1" } }));
		Assert.Equal(1, building.Delta(new Dictionary<string, object> { { "BuildingID", "f1" } }));
		Assert.Equal(0, building.Delta(new Dictionary<string, object> { { "BuildingLevel", 3 } }));
		Assert.Equal("Needs building level 3", building.GetLocalizedString());

		Requirement imps = Req("CreatureOwnedRequirement", "e_unit_imp", ">=", 3);
		Assert.False(imps.Check());
		// The two imps stored in f2 count toward the three required, one short.
		Assert.Equal(1, imps.Delta());

		Requirement progress = Req("DeltaResourceRequirement", "e_resource_coin", ">=", 100);
		// The check uses the Progress value passed in (120 ≥ 100); without extra data Delta
		// returns the full 100.
		Assert.True(progress.Check(new Dictionary<string, object> { { "Progress", 120.0 } }));
		Assert.Equal(100, progress.Delta());
		Assert.Equal("Needs 100 Gold", progress.GetLocalizedString());

		GameObject entity = ServiceLocator.EntityTemplates.createEntityByName("e_player_fighter_male");
		EntityPersistentData data = entity.GetData();
		// Initialize gives the hero its entity id, which then keys it in the player's Heroes.
		data.Initialize(entity);
		string heroId = data.EntityId;
		GameState.Player.Heroes[heroId] = data;
		Requirement fighter = Req("HeroRequirement", null, ">=", 2);
		fighter.StringValue = "e_player_fighter_male";
		Dictionary<string, object> hero = new Dictionary<string, object> { { "HeroID", heroId } };
		// CheckStringValue matches the hero's template against StringValue; the level check still
		// fails, and Delta is 2 minus the new hero's level.
		Assert.True(HeroRequirement.CheckStringValue(fighter, hero));
		Assert.False(fighter.Check(hero));
		Assert.Equal(2 - GameState.Player.Heroes[heroId].Stats.Level, fighter.Delta(hero));
	}

	[Fact]
	public void BuildingsOwnedCountsUpgradedBuildingsAndFindsTheOneThatUpgradesIntoATarget()
	{
		SetUp();
		GameState.Map.Fixtures["f3"] = new EntityPersistentData { EntityId = "f3", EntityTemplateId = "e_building_house_str_train_00" };
		// The 00 building meets the base requirement, but not the 01 one, and UpgradeTarget names
		// f3 as the building that upgrades into 01.
		Assert.True(Req("BuildingsOwnedRequirement", "e_building_house_str_train_base", ">=", 1).Check());
		Requirement next = Req("BuildingsOwnedRequirement", "e_building_house_str_train_01", ">=", 1);
		Assert.False(next.Check());
		Assert.Equal("f3", BuildingsOwnedRequirement.UpgradeTarget(next));

		GameState.Map.Fixtures["f3"].EntityTemplateId = "e_building_house_str_train_01";
		// Once f3 is at 01, it also counts as owning 00, and no fixture is left to upgrade into
		// 01.
		Assert.True(Req("BuildingsOwnedRequirement", "e_building_house_str_train_00", ">=", 1).Check());
		Assert.Equal(string.Empty, BuildingsOwnedRequirement.UpgradeTarget(next));
	}
}
