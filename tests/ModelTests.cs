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
		ServiceLocator.time.serverAbsoluteTimeInMilliseconds = serverSeconds * 1000;
		ServiceLocator.time.updateTimers();
		MainGame.LoadGameData();
		GameState.Player = new Player();
		GameState.Player.loadFromServerData(new Dictionary<string, object>());
	}

	private static T Template<T>(string name) where T : Component
	{
		return ServiceLocator.EntityTemplates.getEntityTemplateByName(name).GetComponent<T>();
	}

	[Fact]
	public void TemplatesLoadTheirComponentsAndMergeOverTheirParents()
	{
		SetUp();
		ResourceComponent coin = Template<ResourceComponent>("e_resource_coin");
		Assert.Equal("wallet", coin.Storage);
		Assert.Equal(500, coin.InitialValue);
		Assert.Equal("e_resource_base", ServiceLocator.EntityTemplates.getEntityTemplateByName("e_resource_coin").Inherits());
		Assert.Contains(ServiceLocator.EntityTemplates.getEntityTemplateByName("e_event_spring"), ServiceLocator.EntityTemplates.Index.GetEntitiesByTag("event"));
		Assert.Null(ServiceLocator.EntityTemplates.getEntityTemplateByName("e_nothing", true));
	}

	[Fact]
	public void XpConvertsToLevelsAndBack()
	{
		SetUp();
		Assert.Equal(2, ServiceLocator.GrowthCurveManager.GetCurrentAccountLevel(180));
		Assert.Equal(250, ServiceLocator.GrowthCurveManager.GetXpRequiredForAccountLevel(3));
		Assert.Equal(3, ServiceLocator.GrowthCurveManager.GetCurrentHeroLevel(150));
	}

	[Fact]
	public void GuildLevelCurveGivesAetherPerLevel()
	{
		SetUp();
		GuildLevelCurveManager curve = new GuildLevelCurveManager();
		curve.init();
		Assert.Equal(1000, curve.GetAetherRequiredForLevel(2));
		Assert.Empty(curve.GetRewardsForLevel(2));
	}

	[Fact]
	public void ExperimentValuesOverrideDefaults()
	{
		SetUp();
		ServiceLocator.Experiments.loadExperimentData(new Dictionary<string, object> { { "e_resource_coin", new Dictionary<string, object> { { "initial_value", 900L }, { "variant", 2L } } } });
		Assert.Equal(900, GameState.Player.GetResourceValue("e_resource_coin"));
		Assert.Equal(2, ServiceLocator.Experiments.getVariant("e_resource_coin"));
		Assert.Equal(7, ServiceLocator.Experiments.getIntValue("e_resource_food", "initial_value", 7));
	}

	[Fact]
	public void TuningLookupsReadTheMasterTuning()
	{
		SetUp();
		GameTuningManager tuning = ServiceLocator.GameTuningManager;
		Assert.Equal(600, tuning.GetInjuryTimeBySeverity("minor"));
		Assert.Equal(5000, tuning.GetStorageCapacity("e_building_coinvault_01"));
		Assert.Equal(new List<int> { 10, 20, 40, 60, 80 }, tuning.FindOpponentCosts);
	}

	[Fact]
	public void ConfigComponentsLoadFromTemplateData()
	{
		SetUp();
		List<DailyBonusElement> schedule = Template<DailyBonusComponent>("e_dailybonus_01").Schedule;
		Assert.Equal(3, schedule.Count);
		Assert.True(schedule[1].IsHero());
		Assert.Equal(3, schedule[1].Params.StartingLevel);
		Assert.Equal(new Vector3(3, 5, 0), Template<FormationComponent>("e_formation_default").GetUnitPosition("e_player_fighter_male"));
		Assert.Equal(new List<string> { "e_resource_premium", "e_item_sword_01" }, Template<LootComponent>("e_loot_spring_top").Rolls);
		Assert.Equal(2, Template<RollComponent>("e_loot_spring_top").PotentalRewards.Count);
		Assert.Equal(2, Template<EntityMappingsComponent>("e_mappings_heroes").EntityIds.Count);
	}

	[Fact]
	public void LocalisedTextTakesParameters()
	{
		SetUp();
		Assert.Equal("Reach influence level 3", JB.LocWithParams("requirement_influence", Hash.Create("influence_level", "3")));
		Assert.Equal("5 Gold", "e_resource_coin".FormatResourceAmount(5));
		Assert.Equal("Gold", "e_resource_coin".FormatResourceAmount(1));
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
		Assert.Equal(7, GameState.Player.GetResourceValue("e_resource_energy"));
		Assert.Equal(250, GameState.Player.GetTimeUntilNextTick("e_resource_energy"));
	}

	[Fact]
	public void AchievementReportsProgressAndReward()
	{
		SetUp();
		GameState.Player.loadFromServerData(new Dictionary<string, object> { { "History", new Dictionary<string, object> { { "enemies_defeated", 20L } } } });
		AchievementComponent achievement = Template<AchievementComponent>("e_achievement_slayer_1");
		Assert.Equal("20/50", achievement.RequirementDescription);
		Assert.Equal(0.4f, achievement.PercentComplete);
		Assert.Equal("10", achievement.RewardDescription);
	}

	[Fact]
	public void DailyMessageAutoPopsOncePerRepeat()
	{
		SetUp();
		DailyMessageComponent motd = Template<DailyMessageComponent>("e_motd_welcome");
		Assert.True(motd.ShouldAutoPop());
		motd.RecordImpression();
		Assert.False(motd.ShouldAutoPop());
	}

	[Fact]
	public void EventAndEffectConfigsLoad()
	{
		SetUp();
		EventComponent spring = Template<EventComponent>("e_event_spring");
		Assert.Equal(2, spring.Actions[0].Multiplier);
		Assert.Equal("e_loot_spring_top", spring.Rewards[0].LootTable);
		Assert.True(ServiceLocator.EntityTemplates.IsEntityTemplateActive("e_event_spring"));
		FxComponent fx = Template<FxComponent>("e_fx_hit");
		Assert.Equal(40, fx.PrimaryEffect.OffsetY);
		Assert.Equal(1.5, fx.PrimaryEffect.Scale);
		Assert.False(fx.HasSecondaryEffect);
	}

	[Fact]
	public void HeroStatsGivePowerAndTraitsGrowPerLevel()
	{
		SetUp();
		GameObject entity = ServiceLocator.EntityTemplates.createEntityByName("e_player_fighter_male");
		EntityPersistentData hero = entity.GetData();
		hero.Initialize(entity);
		Assert.Equal(7, Template<StatisticsComponent>("e_player_fighter_male").GetPower(hero));
		Assert.Equal(16f, Template<TraitComponent>("e_trait_might").GetTraitValue(4));
	}

	[Fact]
	public void HarvestAmountGrowsWithTimeUpToCapacity()
	{
		SetUp();
		EntityPersistentData mine = new EntityPersistentData();
		mine.Load(new Dictionary<string, object> { { "Harvest", new Dictionary<string, object> { { "LastHarvestTime", 1000000 - 125.0 } } } });
		HarvestComponent harvest = Template<HarvestComponent>("e_building_coinmine_01");
		Assert.Equal(62, harvest.GetCurrentHarvestValue(mine));
		Assert.Equal(0.5, harvest.GetCurrentHarvestRate(mine));
	}

	[Fact]
	public void GemConversionIsDiscountedUntilTheFirstPurchase()
	{
		SetUp();
		ResourceComponent coin = Template<ResourceComponent>("e_resource_coin");
		Assert.Equal(0.005, coin.getPremiumConversionRate());
		GameState.Player.incrementCounter("e_resource_coin_purchased_discount");
		Assert.Equal(0.01, coin.getPremiumConversionRate());
	}

	[Fact]
	public void CancellingAnUpgradeRefundsHalfItsCost()
	{
		SetUp();
		UpgradeComponent upgrade = Template<UpgradeComponent>("e_building_house_str_train_00");
		UpgradeData data = new UpgradeData { UpgradeCompleteTime = 1000060 };
		upgrade.CancelUpgrade(data);
		Assert.Equal(0, data.UpgradeCompleteTime);
		Assert.Equal(512, GameState.Player.GetResourceValue("e_resource_coin"));
		Assert.Equal(105, GameState.Player.GetResourceValue("e_resource_upgradematerials"));
		Assert.True(upgrade.Cancellable);
	}

	[Fact]
	public void HeroesOnAQuestOrInHospitalAreNotAvailable()
	{
		SetUp();
		GameState.Player.loadFromServerData(new Dictionary<string, object> {
			{ "Heroes", new List<object> { Hero("h1"), Hero("h2"), Hero("h3") } },
			{ "Quests", new List<object> { new Dictionary<string, object> { { "InstanceId", "q1" }, { "Name", "e_quest_01" },
				{ "PersistentData", new Dictionary<string, object> { { "Quest", new Dictionary<string, object> { { "StartTime", 5L }, { "Heroes", new List<object> { "h1" } } } } } } } } } });
		GameState.Map = new Map();
		GameState.Map.loadFromServerData(new Dictionary<string, object> { { "Fixtures", new List<object> { new Dictionary<string, object> { { "InstanceId", "b1" }, { "Name", "e_building_coinmine_01" },
			{ "PersistentData", new Dictionary<string, object> { { "Hospital", new Dictionary<string, object> { { "HospitalBeds", new Dictionary<string, object> { { "h2", 10L } } } } } } } } } } });
		Assert.False(GameState.Player.IsHeroAvailable("h1"));
		Assert.False(GameState.Player.IsHeroAvailable("h2"));
		Assert.True(GameState.Player.IsHeroAvailable("h3"));
	}

	[Fact]
	public void LoginStateLoadsFromIdKeyedFlatEntities()
	{
		SetUp();
		Dictionary<string, object> reply = Json.Deserialize("{\"player\": {\"ScreenName\": \"Aldric\", \"Wallet\": {\"e_resource_coin\": 5200}, \"Counters\": {\"GuildhallLevel\": 4}, \"Heroes\": {\"h1\": {\"EntityId\": \"h1\", \"EntityTemplateId\": \"e_player_fighter_male\", \"Stats\": {\"XP\": 60}}}},"
			+ " \"map\": {\"Fixtures\": {\"f1\": {\"EntityId\": \"f1\", \"EntityTemplateId\": \"e_building_house_str_train_00\", \"Fixture\": {\"XPos\": 3, \"YPos\": 4}}}}}") as Dictionary<string, object>;
		GameState.Player.loadFromServerData(reply.GetSubtree("player"));
		Map map = new Map();
		map.loadFromServerData(reply.GetSubtree("map"));
		Assert.Equal(5200, GameState.Player.GetResourceValue("e_resource_coin"));
		Assert.Equal(4, GameState.Player.GetCounterValue("GuildhallLevel"));
		Assert.Equal(2, GameState.Player.Heroes["h1"].Stats.Level);
		Assert.True(map.IsTileOccupied(4, 5));
		Assert.False(map.IsTileOccupied(5, 5));
		Assert.True(map.HasBuilding("e_building_house_str_train_base"));
	}

	private static Dictionary<string, object> Hero(string id)
	{
		return new Dictionary<string, object> { { "InstanceId", id }, { "Name", "e_player_fighter_male" }, { "PersistentData", new Dictionary<string, object> { { "Stats", new Dictionary<string, object> { { "XP", 60L } } } } } };
	}
}
