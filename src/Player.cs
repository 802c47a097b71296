using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The signed-in player (GameState.Player). loadFromServerData takes the "Player" object of the
/// server's login answer:
/// { "ScreenName", "InitialHero", "SecondHero", "LastLTOOffered": strings;
///   "InstallDate" (seconds), "LastLoginDate" (ms), "ShieldEndTime" (seconds): numbers;
///   "HasCompletedFTUE", "HasRegisteredForPVP": bools;
///   "Wallet", "Counters", "Flags", "History", "JobHistory", "LtoOfferHistory", "Tickers": { name: number };
///   "DailyCounters": { name: int }; "SessionState": { name: string };
///   "EventResources": { event key: { resource: number } };
///   "AchievementsClaimed", "DefenseLeaders", "DefenseTroops": [ string ];
///   "Inventory": [ entity (see EntityPersistentData) ]; "Heroes", "Quests": [ entity ] or { id: entity };
///   "DefenseHistory": [ battle result (see PvpBattleResult) ];
///   "PendingGrants": { decision id: [ grant (see Grant) ] } }.
/// Missing keys leave the empty defaults.
/// </summary>
public class Player
{
	public string ScreenName;
	public string InitialHero;
	public string SecondHero;
	public string LastLTOOffered;
	public double InstallDate;
	public double LastLoginDate;
	public double ShieldEndTime;
	public bool HasCompletedFTUE;
	/// <summary>
	/// Registration is the "registered_for_pvp" counter that PvpManager.RegisterForPvp sets.
	/// </summary>
	public bool HasRegisteredForPVP { get { return this.GetCounterValue("registered_for_pvp") > 0; } }

	public Wallet Wallet = new Wallet();
	public Inventory Inventory = new Inventory();
	public Dictionary<string, double> Counters = new Dictionary<string, double>();
	public Dictionary<string, int> DailyCounters = new Dictionary<string, int>();
	public Dictionary<string, double> Flags = new Dictionary<string, double>();
	public Dictionary<string, double> History = new Dictionary<string, double>();
	public Dictionary<string, double> JobHistory = new Dictionary<string, double>();
	public Dictionary<string, double> LtoOfferHistory = new Dictionary<string, double>();
	public Dictionary<string, double> Tickers = new Dictionary<string, double>();
	public Dictionary<string, string> SessionState = new Dictionary<string, string>();
	public Dictionary<string, Dictionary<string, double>> EventResources = new Dictionary<string, Dictionary<string, double>>();
	public List<string> AchievementsClaimed = new List<string>();
	public List<string> DefenseLeaders = new List<string>();
	public List<string> DefenseTroops = new List<string>();
	public Dictionary<string, EntityPersistentData> Heroes = new Dictionary<string, EntityPersistentData>();
	public Dictionary<string, EntityPersistentData> Quests = new Dictionary<string, EntityPersistentData>();
	public List<PvpBattleResult> DefenseHistory = new List<PvpBattleResult>();
	public Dictionary<string, List<Grant>> PendingGrants = new Dictionary<string, List<Grant>>();
	// Guild: the player's guild with its roster ("Guild": { "Guild", "Roster" }), its digest
	// ("GuildMembership") and the guilds asked to join ("GuildInviteSent": [ guild id ]).
	public Guild Guild;
	public GuildDigest GuildMembership;
	public List<string> GuildInviteSent = new List<string>();

	public void loadFromServerData(Dictionary<string, object> playerData)
	{
		this.ScreenName = playerData.SafeGetString("ScreenName");
		this.InitialHero = playerData.SafeGetString("InitialHero");
		this.SecondHero = playerData.SafeGetString("SecondHero");
		this.LastLTOOffered = playerData.SafeGetString("LastLTOOffered");
		this.InstallDate = playerData.SafeGetDouble("InstallDate");
		this.LastLoginDate = playerData.SafeGetDouble("LastLoginDate");
		this.ShieldEndTime = playerData.SafeGetDouble("ShieldEndTime");
		this.HasCompletedFTUE = playerData.SafeGetBool("HasCompletedFTUE");

		this.Wallet = new Wallet();
		this.Wallet.loadFromServerData(playerData.GetSubtree("Wallet") ?? new Dictionary<string, object>());
		this.Inventory = new Inventory();
		this.Inventory.loadFromServerData(Player.ListOf(playerData, "Inventory"));
		Player.Fill(this.Counters, playerData.GetSubtree("Counters"));
		if (playerData.SafeGetBool("HasRegisteredForPVP")) this.SetCounterValue("registered_for_pvp", 1);
		Player.Fill(this.Flags, playerData.GetSubtree("Flags"));
		Player.Fill(this.History, playerData.GetSubtree("History"));
		Player.Fill(this.JobHistory, playerData.GetSubtree("JobHistory"));
		Player.Fill(this.LtoOfferHistory, playerData.GetSubtree("LtoOfferHistory"));
		Player.Fill(this.Tickers, playerData.GetSubtree("Tickers"));
		this.DailyCounters.Clear();
		foreach (KeyValuePair<string, object> entry in playerData.GetSubtree("DailyCounters") ?? new Dictionary<string, object>())
		{
			this.DailyCounters[entry.Key] = Convert.ToInt32(entry.Value);
		}
		this.SessionState.Clear();
		foreach (KeyValuePair<string, object> entry in playerData.GetSubtree("SessionState") ?? new Dictionary<string, object>())
		{
			this.SessionState[entry.Key] = Convert.ToString(entry.Value);
		}
		this.EventResources.Clear();
		foreach (KeyValuePair<string, object> entry in playerData.GetSubtree("EventResources") ?? new Dictionary<string, object>())
		{
			this.EventResources[entry.Key] = new Dictionary<string, double>();
			Player.Fill(this.EventResources[entry.Key], entry.Value as Dictionary<string, object>);
		}
		this.AchievementsClaimed = Player.StringsOf(playerData, "AchievementsClaimed");
		this.DefenseLeaders = Player.StringsOf(playerData, "DefenseLeaders");
		this.DefenseTroops = Player.StringsOf(playerData, "DefenseTroops");
		// The player's own state carries the squad last sent into battle.
		if (playerData.ContainsKey("PreferredLeaders"))
		{
			ServiceLocator.PvpManager.SetPreferredAttackConfiguration(Player.StringsOf(playerData, "PreferredLeaders"), Player.StringsOf(playerData, "PreferredTroops"), false);
		}
		this.Heroes = Player.EntitiesOf(playerData, "Heroes");
		this.Quests = Player.EntitiesOf(playerData, "Quests");
		this.DefenseHistory = new List<PvpBattleResult>();
		foreach (object item in Player.ListOf(playerData, "DefenseHistory"))
		{
			this.DefenseHistory.Add(PvpBattleResult.CreateFromData(item as Dictionary<string, object>));
		}
		this.PendingGrants.Clear();
		foreach (KeyValuePair<string, object> entry in playerData.GetSubtree("PendingGrants") ?? new Dictionary<string, object>())
		{
			this.PendingGrants[entry.Key] = (entry.Value as List<object> ?? new List<object>()).ConvertAll(item => Grant.FromData(item as Dictionary<string, object>));
		}
		this.Guild = GuildLoadTransaction.LoadGuild(playerData.GetSubtree("Guild") ?? new Dictionary<string, object>());
		this.GuildMembership = null;
		if (playerData.GetSubtree("GuildMembership") != null)
		{
			this.GuildMembership = new GuildDigest();
			this.GuildMembership.loadFromServerData(playerData.GetSubtree("GuildMembership"));
		}
		this.GuildInviteSent = Player.StringsOf(playerData, "GuildInviteSent");
	}

	private static List<object> ListOf(Dictionary<string, object> data, string key)
	{
		return (data.ContainsKey(key) ? data[key] as List<object> : null) ?? new List<object>();
	}

	private static List<string> StringsOf(Dictionary<string, object> data, string key)
	{
		return Player.ListOf(data, key).ConvertAll(item => Convert.ToString(item));
	}

	private static Dictionary<string, EntityPersistentData> EntitiesOf(Dictionary<string, object> data, string key)
	{
		Dictionary<string, EntityPersistentData> entities = new Dictionary<string, EntityPersistentData>();
		foreach (EntityPersistentData entity in EntityPersistentData.ListFromServerData(data.GetOrDefault(key, null)))
		{
			entities[entity.EntityId] = entity;
		}
		return entities;
	}

	private static void Fill(Dictionary<string, double> into, Dictionary<string, object> data)
	{
		into.Clear();
		if (data != null)
		{
			foreach (KeyValuePair<string, object> entry in data)
			{
				into[entry.Key] = Convert.ToDouble(entry.Value);
			}
		}
	}

	#region Resources

	/// <summary>
	/// A resource's balance, kept where its ResourceComponent's Storage says (wallet or
	/// inventory; first read gives the initial value). A regenerating resource gains the units
	/// that its regen time has earned since the last read, up to its cap. Unknown names give 0.
	/// </summary>
	public int GetResourceValue(string name, bool checkRegen = true)
	{
		ResourceComponent rc = Player.ResourceOf(name);
		if (rc == null)
		{
			GameLog.error("Couldn't find a resource identified by " + name);
			return 0;
		}
		double value = this.GetStored(rc);
		if (checkRegen && rc.Regen)
		{
			value = this.ApplyRegen(rc, value);
		}
		return (int)value;
	}

	/// <summary>
	/// Adds the quantity (negative spends) to the resource's storage, not below 0.
	/// </summary>
	public void GrantResource(string name, double quantity)
	{
		ResourceComponent rc = Player.ResourceOf(name);
		if (rc == null)
		{
			GameLog.error("Couldn't grant unknown resource " + name);
			return;
		}
		this.SetStored(rc, Math.Max(0, this.GetStored(rc) + quantity));
	}

	/// <summary>
	/// The resource's cap: MaxQuantity, lowered by the balance of its MaxQuantityResource; -1 for
	/// a name that is no resource.
	/// </summary>
	public int GetMaxValue(string name)
	{
		ResourceComponent rc = Player.ResourceOf(name);
		if (rc == null)
		{
			return -1;
		}
		int max = rc.MaxQuantity;
		if (!string.IsNullOrEmpty(rc.MaxQuantityResource))
		{
			max = Math.Min(max, this.GetResourceValue(rc.MaxQuantityResource));
		}
		return max;
	}

	/// <summary>
	/// Milliseconds until a regenerating resource gains its next unit (0 when it does not
	/// regenerate or has no clock yet).
	/// </summary>
	public int GetTimeUntilNextTick(string name)
	{
		ResourceComponent rc = Player.ResourceOf(name);
		double last;
		if (rc == null || !rc.Regen || rc.RegenDurationSecondsBase <= 0 || !this.Tickers.TryGetValue(name, out last))
		{
			return 0;
		}
		double next = last + rc.RegenDurationSecondsBase * 1000.0;
		return Math.Max(0, (int)Math.Ceiling(next - ServiceLocator.time.gameTime));
	}

	private static ResourceComponent ResourceOf(string name)
	{
		GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(name, true);
		return template == null ? null : template.GetComponent<ResourceComponent>();
	}

	private double GetStored(ResourceComponent rc)
	{
		string name = rc.GetEntityTemplateId();
		if (rc.Storage == ResourceComponent.RESOURCE_LOCATION_INVENTORY)
		{
			InventoryItem item;
			return this.Inventory.Values.TryGetValue(name, out item) ? item.Quantity : rc.getInitialValue();
		}
		double value;
		return this.Wallet.Values.TryGetValue(name, out value) ? value : rc.getInitialValue();
	}

	private void SetStored(ResourceComponent rc, double value)
	{
		string name = rc.GetEntityTemplateId();
		if (rc.Storage == ResourceComponent.RESOURCE_LOCATION_INVENTORY)
		{
			if (!this.Inventory.Values.ContainsKey(name))
			{
				this.Inventory.Values[name] = new InventoryItem { Resource = name };
			}
			this.Inventory.Values[name].Quantity = value;
			return;
		}
		this.Wallet.Values[name] = value;
	}

	/// <summary>
	/// Whole regen periods (RegenDurationSecondsBase) since the resource's ticker add one unit
	/// each, up to RegenUpTo (or the cap); the ticker keeps the part of a period not yet earned,
	/// and restarts while the resource is full.
	/// </summary>
	private double ApplyRegen(ResourceComponent rc, double value)
	{
		string name = rc.GetEntityTemplateId();
		double now = ServiceLocator.time.gameTime;
		int max = rc.RegenUpTo != -1 ? rc.RegenUpTo : this.GetMaxValue(name);
		double period = rc.RegenDurationSecondsBase * 1000.0;
		double last;
		if (value >= max || period <= 0 || !this.Tickers.TryGetValue(name, out last))
		{
			this.Tickers[name] = now;
			return value;
		}
		int periods = (int)Math.Floor((now - last) / period);
		if (periods <= 0)
		{
			return value;
		}
		int added = (int)Math.Min(periods, max - value);
		this.Tickers[name] = value + added >= max ? now : last + added * period;
		this.SetStored(rc, value + added);
		return value + added;
	}

	/// <summary>
	/// Harvest rate (per second) of the town's producers of the resource, as units per hour.
	/// </summary>
	public int GetTotalResourceProductionRatePerHour(string resource)
	{
		return (int)Player.Producers(resource).Sum(p => p.Value.GetCurrentHarvestRate(p.Key) * 3600);
	}

	/// <summary>
	/// What the town's producers of the resource have gathered and not yet handed over.
	/// </summary>
	public int GetResourceValueInProducers(string resource)
	{
		return (int)Player.Producers(resource).Sum(p => p.Value.GetCurrentHarvestValue(p.Key));
	}

	/// <summary>
	/// The town's fixtures with a harvest clock whose template harvests the resource.
	/// </summary>
	private static IEnumerable<KeyValuePair<EntityPersistentData, HarvestComponent>> Producers(string resource)
	{
		foreach (EntityPersistentData fixture in GameState.Map.Fixtures.Values)
		{
			HarvestComponent harvest = Player.TemplateOf<HarvestComponent>(fixture.EntityTemplateId);
			if (fixture.Harvest != null && harvest != null && harvest.HarvestResource == resource)
			{
				yield return new KeyValuePair<EntityPersistentData, HarvestComponent>(fixture, harvest);
			}
		}
	}

	/// <summary>
	/// What the town's buildings keep safe of coin or upgrade materials (their
	/// ResourceProtectionComponents); other resources have no protection.
	/// </summary>
	public int GetTotalResourcesProtected(string resource)
	{
		double total = 0;
		foreach (EntityPersistentData fixture in GameState.Map.Fixtures.Values)
		{
			ResourceProtectionComponent protection = Player.TemplateOf<ResourceProtectionComponent>(fixture.EntityTemplateId);
			if (protection != null)
			{
				total += resource == "e_resource_coin" ? protection.CoinProtected : resource == "e_resource_upgradematerials" ? protection.MaterialsProtected : 0;
			}
		}
		return (int)total;
	}

	private static T TemplateOf<T>(string entityTemplateId) where T : Component
	{
		GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(entityTemplateId, true);
		return template == null ? null : template.GetComponent<T>();
	}

	/// <summary>
	/// Attacks the player's food pays for: each one costs the food its garrison level asks.
	/// </summary>
	public int GetNumberOfPVPMatchesAvailable()
	{
		int cost = ServiceLocator.GameTuningManager.GetFindOpponentFoodCost(this.GetCounterValue("GarrisonLevel"));
		return cost > 0 ? this.GetResourceValue("e_resource_food") / cost : 0;
	}

	/// <summary>
	/// True when a gear piece in the inventory can go on a hero who doesn't wear it yet (its
	/// "Equip" requirements pass for that hero).
	/// </summary>
	public bool HasEquippableGear()
	{
		foreach (InventoryItem item in this.Inventory.Values.Values)
		{
			if (item.Quantity > 0 && this.CanUseGear(item.Resource))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Whether the item is gear that a hero not wearing it yet may equip.
	/// </summary>
	public bool CanUseGear(string key)
	{
		ItemComponent gear = Player.TemplateOf<ItemComponent>(key);
		return gear != null && this.Heroes.Values.Any(hero => (hero.Stats == null || !hero.Stats.CurrentEquipment.Contains(key))
			&& gear.Requirements.Check("Equip", null, new Dictionary<string, object> { { "HeroID", hero.EntityId } }).Success);
	}

	/// <summary>
	/// Opens a mail to support, with what support needs to find the player.
	/// </summary>
	public void SendSupportEmail()
	{
		string body = "Player: " + this.ScreenName + "\nUser: " + ServiceLocator.userIdManager.UserId + "\nVersion: " + GameConstants.APP_VERSION + "\nDevice: " + GameConstants.deviceUniqueIdentifier + "\n\n";
		Application.OpenURL("mailto:" + GameConstants.SUPPORT_EMAIL + "?subject=" + "Feedback" + "&body=" + Uri.EscapeDataString(body));
	}

	public double GetEventResourceValue(string resourceName, string remoteEventKey)
	{
		Dictionary<string, double> resources;
		double value;
		return this.EventResources.TryGetValue(remoteEventKey, out resources) && resources.TryGetValue(resourceName, out value) ? value : 0;
	}

	public void GrantEventResource(string resourceName, string remoteEventKey, int amount)
	{
		if (!this.EventResources.ContainsKey(remoteEventKey))
		{
			this.EventResources[remoteEventKey] = new Dictionary<string, double>();
		}
		this.EventResources[remoteEventKey][resourceName] = this.GetEventResourceValue(resourceName, remoteEventKey) + amount;
	}

	#endregion

	#region Counters, flags and history

	public int GetCounterValue(string name)
	{
		return (int)this.Counters.GetOrDefault(name, 0);
	}

	public void SetCounterValue(string name, int value)
	{
		this.Counters[name] = value;
	}

	public void incrementCounter(string name, int amount = 1)
	{
		this.Counters[name] = this.Counters.GetOrDefault(name, 0) + amount;
	}

	public int GetDailyCounterValue(string name)
	{
		return this.DailyCounters.GetOrDefault(name, 0);
	}

	public double GetFlagValue(string name, int defaultValue = 0)
	{
		return this.Flags.GetOrDefault(name, defaultValue);
	}

	public void setFlag(string name, int value)
	{
		this.Flags[name] = value;
	}

	public double GetPlayerHistoryValue(string name)
	{
		return this.History.GetOrDefault(name, 0);
	}

	public bool CheckClaimedAchievement(string name)
	{
		return this.AchievementsClaimed.Contains(name);
	}

	public int CheckJobHistory(string jobEtId)
	{
		return (int)this.JobHistory.GetOrDefault(jobEtId, 0);
	}

	public void IncrementJobHistory(string jobEtId)
	{
		this.JobHistory[jobEtId] = this.CheckJobHistory(jobEtId) + 1;
	}

	public void ResetJobHistory(string jobEtId)
	{
		this.JobHistory.Remove(jobEtId);
	}

	public List<Grant> GetPendingGrants(string decisionId)
	{
		return this.PendingGrants.GetOrDefault(decisionId, new List<Grant>());
	}

	#endregion

	#region Levels, heroes, defense

	public int AccountLevel
	{
		get { return ServiceLocator.GrowthCurveManager.GetCurrentAccountLevel(this.GetResourceValue(ResourceComponent.ACCOUNT_XP)); }
	}

	public int Level
	{
		get { return this.AccountLevel; }
	}

	public bool IsAtPopulationCap
	{
		get { return this.Heroes.Count >= this.GetCounterValue("PopulationMax"); }
	}

	public bool IsAtMaxLevel
	{
		get { return ServiceLocator.GrowthCurveManager.GetXpRequiredForAccountLevel(this.AccountLevel + 1) == 0; }
	}

	/// <summary>
	/// Seconds of shield left, 0 when none.
	/// </summary>
	public int ShieldTimeRemaining
	{
		get { return Math.Max(0, (int)(this.ShieldEndTime - ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0)); }
	}

	/// <summary>
	/// A town feature shows once first play is done, or earlier when the player's flag of the
	/// same name (e.g. "CanSeePVP") is set.
	/// </summary>
	private bool CanSee(string feature)
	{
		return this.HasCompletedFTUE || this.GetFlagValue(feature) > 0;
	}

	public bool CanSeeEvents { get { return this.CanSee("CanSeeEvents"); } }
	public bool CanSeePVP { get { return this.CanSee("CanSeePVP"); } }
	public bool CanSeeShop { get { return this.CanSee("CanSeeShop"); } }
	public bool CanSeeFood { get { return this.CanSee("CanSeeFood"); } }
	public bool CanSeePopulation { get { return this.CanSee("CanSeePopulation"); } }
	public bool CanSeeSubmenu { get { return this.CanSee("CanSeeSubmenu"); } }
	public bool CanSeeBuildersUpsell { get { return this.CanSee("CanSeeBuildersUpsell"); } }

	public EntityPersistentData GetQuestByEntityTemplateId(string questId)
	{
		foreach (EntityPersistentData quest in this.Quests.Values)
		{
			if (quest.EntityTemplateId == questId)
			{
				return quest;
			}
		}
		return null;
	}

	/// <summary>
	/// A "{name}" token names a hero: "{InitialHero}" or "{SecondHero}", a hero's entity id or a
	/// hero's template id. Null when it names none.
	/// </summary>
	public EntityPersistentData ParseHero(string target)
	{
		string key = target.Trim('{', '}');
		if (key == "InitialHero")
		{
			key = this.InitialHero;
		}
		else if (key == "SecondHero")
		{
			key = this.SecondHero;
		}
		EntityPersistentData hero;
		if (key != null && this.Heroes.TryGetValue(key, out hero))
		{
			return hero;
		}
		foreach (EntityPersistentData candidate in this.Heroes.Values)
		{
			if (candidate.EntityTemplateId == key)
			{
				return candidate;
			}
		}
		return null;
	}

	/// <summary>
	/// Makes a first-play hero of the template and opens its naming popup, which adds it to the
	/// roster once named: the first pick becomes the initial hero, the next the second hero.
	/// </summary>
	public void PickFTUEHero(string entityTemplateId)
	{
		GameObject entity = ServiceLocator.EntityTemplates.createEntityByName(entityTemplateId);
		EntityPersistentData hero = entity.GetData();
		hero.Initialize(entity);
		UnityEngine.Object.Destroy(entity);
		ServiceLocator.UIManager.QueuePopup<FTUENameHeroPopup>("FtueNameHeroPopup", true).Setup(hero);
		if (string.IsNullOrEmpty(this.InitialHero))
		{
			this.InitialHero = hero.EntityId;
		}
		else
		{
			this.SecondHero = hero.EntityId;
		}
	}

	public bool IsHeroQuesting(string heroId)
	{
		foreach (EntityPersistentData quest in this.Quests.Values)
		{
			if (quest.Quest != null && quest.Quest.Heroes.Contains(heroId))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when a town building is recruiting the hero.
	/// </summary>
	public bool IsHeroRecruiting(string heroId)
	{
		return GameState.Map != null && new List<EntityPersistentData>(GameState.Map.Fixtures.Values).Exists(fixture => fixture.Recruitment != null && fixture.Recruitment.Heroes.Contains(heroId));
	}

	/// <summary>
	/// True when the hero lies in a hospital bed of the town.
	/// </summary>
	public bool IsHeroInjured(string heroId)
	{
		return GameState.Map != null && new List<EntityPersistentData>(GameState.Map.Fixtures.Values).Exists(fixture => fixture.Hospital != null && fixture.Hospital.HospitalBeds.ContainsKey(heroId));
	}

	/// <summary>
	/// An owned hero that is not questing, recruiting or injured.
	/// </summary>
	public bool IsHeroAvailable(string id)
	{
		return this.Heroes.ContainsKey(id) && !this.IsHeroQuesting(id) && !this.IsHeroRecruiting(id) && !this.IsHeroInjured(id);
	}

	/// <summary>
	/// The power of all the player's heroes.
	/// </summary>
	public int GetDefensivePower()
	{
		return Util.CalculateTotalPower(this, GameState.Map);
	}

	/// <summary>
	/// The power of the heroes set to defend.
	/// </summary>
	public int GetTotalDefendingHeroPower()
	{
		return Util.PowerOf(this.DefenseLeaders.Concat(this.DefenseTroops).Where(id => this.Heroes.ContainsKey(id)).Select(id => this.Heroes[id]));
	}

	public bool IsHeroDefending(string entityId)
	{
		return this.DefenseLeaders.Contains(entityId) || this.DefenseTroops.Contains(entityId);
	}

	public int GetDefenseWins()
	{
		return this.DefenseHistory.FindAll(result => result.WasDefended).Count;
	}

	public int GetDefenseLosses()
	{
		return this.DefenseHistory.FindAll(result => !result.WasDefended).Count;
	}

	public int GetAttackWins()
	{
		return this.GetCounterValue("PVPAttackWins");
	}

	public int GetAttackLosses()
	{
		return this.GetCounterValue("PVPAttackLoss");
	}

	/// <summary>
	/// Won and lost battles move it up and down; kept as a counter.
	/// </summary>
	public int Happiness
	{
		get { return this.GetCounterValue("Happiness"); }
		set { this.SetCounterValue("Happiness", value); }
	}

	/// <summary>
	/// New players attack with training wheels on until the server clears the flag.
	/// </summary>
	public bool HasPVPTrainingWheels
	{
		get { return this.GetFlagValue("PVPTrainingWheels") > 0; }
	}

	/// <summary>
	/// Adds the heroes of a scripted combat as temporary heroes at their configured level.
	/// </summary>
	public void loadFromLocalData(List<CombatHeroElement> heroes)
	{
		foreach (CombatHeroElement config in heroes)
		{
			GameObject heroObject = ServiceLocator.EntityTemplates.createEntityByName(Util.ParseTarget(config.Name));
			EntityPersistentData hero = heroObject.GetData();
			hero.Initialize(heroObject);
			hero.Stats.isTemp = true;
			hero.Stats.heroConfig = config;
			hero.Stats.EvolveLevel = Math.Max(1, config.Evolve);
			hero.Stats.XP = ServiceLocator.GrowthCurveManager.GetXpRequiredForHeroLevel(config.Level);
			hero.Stats.SyncWithCombatConfig(config, heroObject.GetComponent<StatisticsComponent>());
			this.Heroes[heroObject.GetEntityId()] = hero;
			UnityEngine.Object.Destroy(heroObject);
		}
	}

	/// <summary>
	/// An opponent's defense names only heroes it has; with none named, its heroes, strongest
	/// first, fill the leader and defender places of the map's defense buildings.
	/// </summary>
	public void EnsureDefenseHeroes(Map map)
	{
		this.DefenseLeaders.RemoveAll(id => !this.Heroes.ContainsKey(id));
		this.DefenseTroops.RemoveAll(id => !this.Heroes.ContainsKey(id));
		if (this.DefenseLeaders.Count + this.DefenseTroops.Count > 0)
		{
			return;
		}
		int leaders = 0, troops = 0;
		foreach (EntityPersistentData building in map.DefenseBuildings)
		{
			DefensiveComponent defense = ServiceLocator.EntityTemplates.getEntityTemplateByName(building.EntityTemplateId).GetComponent<DefensiveComponent>();
			leaders += defense.LeaderCount;
			troops += defense.DefenderCount;
		}
		List<EntityPersistentData> heroes = new List<EntityPersistentData>(this.Heroes.Values);
		heroes.Sort(Util.HeroSort);
		foreach (EntityPersistentData hero in heroes)
		{
			if (this.DefenseLeaders.Count < leaders) this.DefenseLeaders.Add(hero.EntityId);
			else if (this.DefenseTroops.Count < troops) this.DefenseTroops.Add(hero.EntityId);
		}
	}

	#endregion
}
