/*
 * Checks model rules without a server. SetUp resets the engine, fixes the game time to a server
 * time, loads game data and gives GameState an empty player. Each test then loads hand-built
 * server data and reads values back. The dictionaries follow the server's shapes, with longs for
 * numbers and lists of instance dictionaries carrying InstanceId, Name and PersistentData.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ModelTests
{
	private static void SetUp(double serverSeconds = 1000000)
	{
		Engine.Reset();
		ServiceLocator.time = new GameTime();
		ServiceLocator.time.updateTimers();
		// The server time is set between two timer updates, so the timers follow it before any
		// data loads. The default is 1,000,000 seconds.
		ServiceLocator.time.serverAbsoluteTimeInMilliseconds = serverSeconds * 1000;
		ServiceLocator.time.updateTimers();
		MainGame.LoadGameData();
		GameState.Player = new Player();
		// An empty dictionary leaves the player on default values, such as the 50 premium gems
		// read later.
		GameState.Player.loadFromServerData(new Dictionary<string, object>());
	}

	/// <summary>
	/// Returns the component of type T from the named entity template.
	/// </summary>
	private static T Template<T>(string name) where T : Component
	{
		return ServiceLocator.EntityTemplates.getEntityTemplateByName(name).GetComponent<T>();
	}

	[Fact]
	public void XpConvertsToLevelsAndBack()
	{
		SetUp();
		// 180 XP is level 2, and level 3 needs 250, so 180 falls short of it.
		Assert.Equal(2, ServiceLocator.GrowthCurveManager.GetCurrentAccountLevel(180));
		Assert.Equal(250, ServiceLocator.GrowthCurveManager.GetXpRequiredForAccountLevel(3));
		Assert.Equal(3, ServiceLocator.GrowthCurveManager.GetCurrentHeroLevel(150));
	}

	[Fact]
	public void ExperimentValuesOverrideDefaults()
	{
		SetUp();
		// The experiment sets coin's initial_value to 900 and its variant to 2.
		ServiceLocator.Experiments.loadExperimentData(new Dictionary<string, object> { { "e_resource_coin", new Dictionary<string, object> { { "initial_value", 900L }, { "variant", 2L } } } });
		Assert.Equal(900, GameState.Player.GetResourceValue("e_resource_coin"));
		Assert.Equal(2, ServiceLocator.Experiments.getVariant("e_resource_coin"));
		// Food has no experiment entry, so the given default of 7 comes back.
		Assert.Equal(7, ServiceLocator.Experiments.getIntValue("e_resource_food", "initial_value", 7));
	}

	[Fact]
	public void PlayerResourcesLoadGrantAndRead()
	{
		SetUp();
		GameState.Player.loadFromServerData(new Dictionary<string, object> { { "Wallet", new Dictionary<string, object> { { "e_resource_coin", 120L } } } });
		GameState.Player.GrantResource("e_resource_coin", 30);
		Assert.Equal(150, GameState.Player.GetResourceValue("e_resource_coin"));
		Assert.Equal(50, GameState.Player.GetResourceValue("e_resource_premium"));
		GameState.Player.GrantResource("e_resource_coin", -500);
		// 120 + 30 = 150. Taking 500 then stops at 0, not at −350.
		Assert.Equal(0, GameState.Player.GetResourceValue("e_resource_coin"));
		Assert.Equal(2000, GameState.Player.GetMaxValue("e_resource_coin"));
	}

	[Fact]
	public void EnergyRegeneratesOneUnitPerPeriodUpToTheCap()
	{
		SetUp();
		GameState.Player.loadFromServerData(new Dictionary<string, object> {
			{ "Wallet", new Dictionary<string, object> { { "e_resource_energy", 5L } } },
			{ "Tickers", new Dictionary<string, object> { { "e_resource_energy", (1000000 - 650) * 1000.0 } } } });
		// The ticker stands 650 s before server time. The results of 7 and 250000 ms fit a 300 s
		// period: 650 = 2 × 300 + 50 gives 5 + 2 = 7 units, and 300 − 50 = 250 s remain.
		Assert.Equal(7, GameState.Player.GetResourceValue("e_resource_energy"));
		Assert.Equal(250000, GameState.Player.GetTimeUntilNextTick("e_resource_energy"));
	}

	[Fact]
	public void AchievementReportsProgressAndReward()
	{
		SetUp();
		GameState.Player.loadFromServerData(new Dictionary<string, object> { { "History", new Dictionary<string, object> { { "enemies_defeated", 20L } } } });
		AchievementComponent achievement = Template<AchievementComponent>("e_achievement_slayer_1");
		Assert.Equal("20/50", achievement.RequirementDescription);
		// 20 of 50 enemies is 0.4.
		Assert.Equal(0.4f, achievement.PercentComplete);
		Assert.Equal("10", achievement.RewardDescription);
	}

	[Fact]
	public void HeroStatsGivePowerAndTraitsGrowPerLevel()
	{
		SetUp();
		GameObject entity = ServiceLocator.EntityTemplates.createEntityByName("e_player_fighter_male");
		EntityPersistentData hero = entity.GetData();
		// The entity's data is initialised from the created object before its power is read.
		hero.Initialize(entity);
		Assert.Equal(7, Template<StatisticsComponent>("e_player_fighter_male").GetPower(hero));
		Assert.Equal(16f, Template<TraitComponent>("e_trait_might").GetTraitValue(4));
	}

	[Fact]
	public void GemConversionIsDiscountedUntilTheFirstPurchase()
	{
		SetUp();
		ResourceComponent coin = Template<ResourceComponent>("e_resource_coin");
		Assert.Equal(0.005, coin.getPremiumConversionRate());
		// Once the discount counter is incremented, the rate doubles from 0.005 to 0.01.
		GameState.Player.incrementCounter("e_resource_coin_purchased_discount");
		Assert.Equal(0.01, coin.getPremiumConversionRate());
	}

	[Fact]
	public void HeroesOnAQuestOrInHospitalAreNotAvailable()
	{
		SetUp();
		GameState.Player.loadFromServerData(new Dictionary<string, object> {
			{ "Heroes", new List<object> { Hero("h1"), Hero("h2"), Hero("h3") } },
			{ "Quests", new List<object> { new Dictionary<string, object> { { "InstanceId", "q1" }, { "Name", "e_quest_01" },
				{ "PersistentData", new Dictionary<string, object> { { "Quest", new Dictionary<string, object> { { "StartTime", 5L }, { "Heroes", new List<object> { "h1" } } } } } } } } } });
		// The map is built separately; its building b1 holds h2 in a hospital bed.
		GameState.Map = new Map();
		GameState.Map.loadFromServerData(new Dictionary<string, object> { { "Fixtures", new List<object> { new Dictionary<string, object> { { "InstanceId", "b1" }, { "Name", "e_building_coinmine_01" },
			{ "PersistentData", new Dictionary<string, object> { { "Hospital", new Dictionary<string, object> { { "HospitalBeds", new Dictionary<string, object> { { "h2", 10L } } } } } } } } } } });
		// h1 is listed among the heroes of quest q1.
		Assert.False(GameState.Player.IsHeroAvailable("h1"));
		Assert.False(GameState.Player.IsHeroAvailable("h2"));
		Assert.True(GameState.Player.IsHeroAvailable("h3"));
	}

	/// <summary>
	/// Builds a fighter-template hero with 60 XP under the given id.
	/// </summary>
	private static Dictionary<string, object> Hero(string id)
	{
		return new Dictionary<string, object> { { "InstanceId", id }, { "Name", "e_player_fighter_male" }, { "PersistentData", new Dictionary<string, object> { { "Stats", new Dictionary<string, object> { { "XP", 60L } } } } } };
	}
}
