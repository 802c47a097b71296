/*
 * Runs the player's attacks and defense setup. It fetches and sorts the leaderboard, asks the
 * server for a PvP opponent or a revenge target, turns the reply into an opponent map and player,
 * and starts, finishes and tears down both PvP fights and PVE fights built from a combat template.
 * A PvP attack goes through FindPvpOpponent or RevengePlayer, then HandleOpponentData and
 * SetupPvpScene, then StartCombat, FinishCombat, HandleFinishCombat and ExitCombat. A PVE fight
 * enters through LoadCombat or LoadCombatFromAutoConfig into the template overload of StartCombat.
 * Both kinds share one set of combat fields: IsPvp tells them apart only by CombatEntityTemplateId
 * being null, and IsCombatRunning makes FinishCombat and DoExitCombat do nothing when no fight is
 * open. The defense half finds the master defense fixture, fills its leader and troop slots from
 * available heroes and reports the lineup.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/* PvpManager
 *
 * This is the script that does all PVP messaging and logic with the server.
 * Send the start pvp transaction. Parse the response, set up the opponent info.
 * Start Combat. Start Defending. This is where it all happens.
 * */

public class PvpManager {
	public const string PVP_TEAM_ANY = "PvP";
	public const string PVP_TEAM_ATTACK = "AttackPvP";
	public const string PVP_TEAM_DEFEND = "DefendPvP";

    public string OverrideOpponentId;
    public List<string> PreferredLeaders = new List<string>();
    public List<string> PreferredTroops = new List<string>();

	// Leaderboard
	protected List<PlayerSocial> lbTop = new List<PlayerSocial>();
	/// <summary>
	/// SetLbNeighbors and SetLbTop each swap in a new list rather than clearing this one, so a list
	/// handed out earlier through LeaderboardTop or LeaderboardNeighbors keeps its old rows.
	/// </summary>
	protected List<PlayerSocial> lbNeighbor = new List<PlayerSocial>();
	/// <summary>
	/// Fixture key of the first fixture that has a Defensive record and a template whose
	/// DefensiveComponent has MasterDefense set. OnUserIdentified, IsFullyDefending and SyncDefense
	/// write it only on a match, so an id found once stays until another match replaces it.
	/// </summary>
	protected string masterDefenseId = null;
	/// <summary>
	/// Rank of the first row given to SetLbNeighbors; PlayerRank counts up from it.
	/// </summary>
	protected int topNeighborRank;
	/// <summary>
	/// NeedToLoadLeaderboard reads zero as never loaded; otherwise the value is compared against
	/// Time.realtimeSinceStartup in seconds.
	/// </summary>
	public float LastLeaderBoardLoadedTime = 0.0f;
	public bool LeaderboardDirty = false;

	// Combat
	public bool IsCombatRunning = false;
	public bool PvpLocked = false;
	public bool IsRevenge = false;
	/// <summary>
	/// Copied from IsRevenge when a PvP StartCombat begins, before that call clears IsRevenge, so
	/// it still tells afterwards whether the fight was a revenge.
	/// </summary>
	public bool WasRevenge = false;
	/// <summary>
	/// Set by the PVE StartCombat to the very list object passed as heroIds, so later additions to
	/// TroopIds show up here too.
	/// </summary>
	public List<string> startingHeroIds = new List<string>();
	public int PvpLockTimestamp = 0;
	public string PvpLockName = string.Empty;
	/// <summary>
	/// Set by RevengePlayer. StartCombat marks it as revenged and sends its timestamp, and
	/// DoExitCombat clears it.
	/// </summary>
	public PvpBattleResult RevengeTarget = null;

	// Logging
	public PvpBattleLog CombatLog = null;

	// Opponent
	public Map OpponentMap;
	public Player OpponentPlayer;
	/// <summary>
	/// Count of units per unit template taken into the fight. AttackUnitData holds the same units
	/// keyed by entity id, and its keys are what ConsumeAttackUnits removes from the war colleges.
	/// </summary>
	public Dictionary<string, int> AttackUnits;
	public Dictionary<string, EntityPersistentData> AttackUnitData;
	/// <summary>
	/// Template of the current PVE fight. Null means PvP, which is all IsPvp tests.
	/// </summary>
	public string CombatEntityTemplateId;
	public bool IsVictorious;
	public bool AreUnitsFullyStaffed;
	public int TotalDefenderCoins;
	public int TrophiesOnWin;
	/// <summary>
	/// After SetupPvpScene this holds zero or a negative number: the attacker's trophy change on a
	/// loss.
	/// </summary>
	public int TrophiesOnLose;
	public int OpponentTrophies;
	public int TotalDefenderMats;
	public int DefenderTroopCapacity;
	public int DefenderLeaderCapacity;
	public int AttackerPower;
	public string DefenderName;
	public int DefenderPower;
	/// <summary>
	/// Both setup paths start these equal to TotalDefenderCoins and TotalDefenderMats.
	/// </summary>
	public int TotalDefenderCoinsRemaining;
	public int TotalDefenderMatsRemaining;
	public List<string> TroopIds;
	public List<string> LeaderIds;
	public string OpponentId;
	/// <summary>
	/// Number of finds counted for the current search, reported in the attack_start stat.
	/// ChargePlayerForFindNext stops raising it at 10.
	/// </summary>
	public int FindAttempts;
	protected int CurrentPlayerPower;
	protected int NumFailAttempts;
	/// <summary>
	/// FindPvpOpponent sets it and RevengePlayer clears it. HandleOpponentData takes the find fee
	/// only while it is set.
	/// </summary>
	protected bool chargeOnInspect;

	/* Can no longer use Auth Manager in Identified since this happens before auth is established */
	public void Init() {
		// OnUserIdentified runs on every state load after this. Each further Init call adds the
		// handler once more.
		GameState.OnStateLoaded += OnUserIdentified;
	} // Init ()

	public void OnUserIdentified() {
		// The leaderboard is requested only for a player with a non-empty screen name who has
		// registered for PvP.
		if (GameState.Authentication.ScreenName != null && GameState.Authentication.ScreenName != string.Empty && GameState.Player.HasRegisteredForPVP) {
			GetPvpLeaderboard();
		}

		// A fixture whose template is not found is skipped. The first match is cached for
		// IsDefending.
		foreach (KeyValuePair<string, EntityPersistentData> entityEntry in GameState.Map.Fixtures) {
			GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(entityEntry.Value.EntityTemplateId);
			if (entityEntry.Value.Defensive != null && entityTemplate != null && entityTemplate.GetComponent<DefensiveComponent>().MasterDefense == true) {
				masterDefenseId = entityEntry.Key;
				break;
			}
		} // foreach ()
	} // OnUserIdentified ()

	public void SetPreferredAttackConfiguration(List<string> leaders, List<string> troops, bool report = true) {
        // Stores the given list objects themselves, so later changes by the caller show here. With
        // report false nothing is sent to the server.
        PreferredLeaders = leaders;
        PreferredTroops = troops;
        if (report) {
            RecordPreferredAttackConfiguration trans = new RecordPreferredAttackConfiguration(leaders, troops);
            trans.queue();
        }
    }

	public void GetPvpLeaderboard() {
		ROGetPvpLeaderboardTransaction trans = new ROGetPvpLeaderboardTransaction();
		trans.queue();
	}

	public void RegisterForPvp() {
		// Sets the registration counter to 1 and requests the leaderboard at once, without waiting
		// for the next state load.
		GameState.Player.SetCounterValue("registered_for_pvp", 1);
		GetPvpLeaderboard();
	} // RegisterForPvp ()

	public void SetLbNeighbors(int rank, List<object> neighbors) {
		// Entries that loadFromServerData flags as Fabricated are dropped, and the rest are
		// ordered by trophies, highest first. List.Sort is not stable, so players with equal
		// trophies can come out in any order.
		lbNeighbor = new List<PlayerSocial>();
		topNeighborRank = rank;
		foreach (object data in neighbors) {
			PlayerSocial newData = new PlayerSocial();
			newData.loadFromServerData(data as Dictionary<string, object>);
			if (!newData.Fabricated)
				lbNeighbor.Add(newData);
		} // foreach ()

		lbNeighbor.Sort(delegate(PlayerSocial x, PlayerSocial y) {
			if (x.Trophies > y.Trophies)
				return -1;
			else if (x.Trophies < y.Trophies)
				return 1;

			return 0;
		});
	} // SetLbNeighbors ()

	public List<PlayerSocial> LeaderboardTop {
		get {
			return lbTop;
		}
	} // LeaderboardTop ()

	public List<PlayerSocial> LeaderboardNeighbors {
		get {
			return lbNeighbor;
		}
	} // LeaderboardNeighbors ()

	public int TopNeighborRank {
		get { return topNeighborRank; }
	} // TopNeighborRank ()

	public int PlayerRank {
		get {
			// Returns -1 when there are no neighbor rows or the signed-in player is not among
			// them. Otherwise the result is topNeighborRank plus the player's index: rank 40 with
			// the player third in the sorted list gives 42.
			if (lbNeighbor == null || lbNeighbor.Count == 0) {
				return -1;
			}

			int place = topNeighborRank;
			foreach (PlayerSocial player in lbNeighbor) {
				if (player.PlayerId == GameState.Authentication.PlatformUserId) {
					return place;
				} // if ()

				place++;
			} // foreach ()

			return -1;
		}
	} // PlayerRank ()

	public void SetLbTop(List<object> top) {
		// Rebuilt the same way as the neighbor list: fabricated rows are dropped, then the rest
		// are sorted by trophies, highest first, with no fixed order among ties.
		lbTop = new List<PlayerSocial>();

		foreach (object data in top) {
			PlayerSocial newData = new PlayerSocial();
			newData.loadFromServerData(data as Dictionary<string, object>);
			if (!newData.Fabricated)
				lbTop.Add(newData);
		} // foreach ()

		lbTop.Sort(delegate(PlayerSocial x, PlayerSocial y) {
			if (x.Trophies > y.Trophies)
				return -1;
			else if (x.Trophies < y.Trophies)
				return 1;

			return 0;
		});
	} // SetLbTop ()

	public bool NeedToLoadLeaderboard {
		get {
			// True when the board is marked dirty, was never loaded, or was loaded more than 300
			// seconds of real time ago. For example, loaded at 100 s and asked at 450 s gives 350
			// > 300, so a reload is due.
			return LeaderboardDirty || LastLeaderBoardLoadedTime == 0.0f || Time.realtimeSinceStartup - LastLeaderBoardLoadedTime > 300f;
		}
	} // NeedToLoadLeaderboard ()

	public bool AreHeroesFullyStaffed {
		get {
			// If we're short any heroes, return false
			int numStaffed = 0;
			// Counts chosen troops plus leaders against ArmyMax plus LeaderMax, with a null list
			// counting as zero. For example, 4 troops and 2 leaders against limits of 5 and 2
			// gives 6 < 7, so the result is false.
			if (TroopIds != null) {
				numStaffed += TroopIds.Count;
			}
			if (LeaderIds != null) {
				numStaffed += LeaderIds.Count;
			}
			
			return numStaffed >= (int)GameState.Player.GetCounterValue("ArmyMax") + (int)GameState.Player.GetCounterValue("LeaderMax");
		} // Get ()
	}

	/// <summary>
	/// The PVE StartCombat sets CombatEntityTemplateId and DoExitCombat clears it, so any fight
	/// between those two calls counts as PVE.
	/// </summary>
	public bool IsPvp { get { return CombatEntityTemplateId == null; } }

	public void FindNewOpponent(BaseTransaction bt = null) {
		// Does not read its transaction argument. Resets the fail counter and, only while a fight
		// is running, asks again with the last chosen troops, leaders and staffing flag.
		NumFailAttempts = 0;
		if (IsCombatRunning) {
			FindPvpOpponent(TroopIds, LeaderIds, AreUnitsFullyStaffed);
		}
	}

	public void ChargePlayerForInitialFind(int power) {
		// Sets FindAttempts to 1 and then raises it, leaving 2 after the fee is taken. The fee
		// depends on GuildhallLevel and is tracked as a negative coin amount.
		FindAttempts = 1;

		int guildHallLevel = (int)GameState.Player.Counters ["GuildhallLevel"];
		int cost = ServiceLocator.GameTuningManager.GetFindOpponentCost(guildHallLevel);
		GameState.Player.GrantResource("e_resource_coin", -1 * cost);
		ServiceLocator.EventManager.Track("e_resource_coin", -1 * cost, "FindOpponent");

		CurrentPlayerPower = power;
		FindAttempts++;
	} // ChargePlayerForInitialFind ()

	public void ChargePlayerForFindNext() {
		// Charges the same GuildhallLevel-based coin fee as the first find. FindAttempts rises by
		// one per charge up to 10: 9 becomes 10, and 10 stays 10.
		int guildHallLevel = (int)GameState.Player.Counters ["GuildhallLevel"];
		int cost = ServiceLocator.GameTuningManager.GetFindOpponentCost(guildHallLevel);
		GameState.Player.GrantResource("e_resource_coin", -1 * cost);
		ServiceLocator.EventManager.Track("e_resource_coin", -1 * cost, "FindOpponent");

		if (FindAttempts < 10) {
			FindAttempts++;
		} // if ()
	}

	public void FindPvpOpponent(List<string> heroIds, List<string> leaderIds, bool AreUnitsFullyStaffed, bool isFirst = false) {
		// Stores the chosen army so FindNewOpponent can repeat the search. It also arms
		// chargeOnInspect, so HandleOpponentData takes the find fee once the server returns an
		// opponent. The inspect request names no opponent, and isFirst is passed through to it.
		IsCombatRunning = true;
        this.AreUnitsFullyStaffed = AreUnitsFullyStaffed;
		TroopIds = heroIds;
		LeaderIds = leaderIds;
		chargeOnInspect = true;

        {
            MatchmakingInspectTransaction mit = new MatchmakingInspectTransaction(null, isFirst);
            mit.SuccessCallback = HandleOpponentData;
            mit.queue();
        }
	}

	public void HandleOpponentData(BaseTransaction rt) {
		MatchmakingInspectTransaction mit = rt as MatchmakingInspectTransaction;
		if (mit != null) {
			// A reply containing inspectMessage means no opponent was set up, and nothing is
			// charged on this path. FailedPVP is raised and the flow backs out: on the map it
			// cancels the pending scene change and runs the map's auto popups as the loading
			// screen starts hiding; anywhere else it leaves combat.
			if (rt.ResultsRaw.ContainsKey("inspectMessage")) {
				GameState.FailedPVP = true;
				if (ServiceLocator.SceneManager.ActiveScene == "MapScene") {
					ServiceLocator.LoadingScreen.HideBeginCallback = () => {
						(ServiceLocator.SceneManager.GetActiveScene() as MapScene).ProcessAutoPopups();
					};
					ServiceLocator.UIManager.CancelSceneChange();
				} else {
					ServiceLocator.PvpManager.ExitCombat();
				}
				return;
			}

			// Each successful inspect but a revenge lookup is charged here, so the find fee is paid
			// once per opponent the server returns; a revenge costs food alone.
			if (chargeOnInspect) {
				ServiceLocator.PvpManager.ChargePlayerForFindNext();
			}
			// Repacks the reply under the keys that SetupPvpScene and the Map and Player loaders
			// read. The fixtures become the map; heroes, defense lineups, screen name, counters
			// and the three trophy numbers become the opponent's player data. GuildMembership is
			// copied only when present.
			OpponentId = rt.ResultsRaw["opponentId"].ToString();
			Dictionary<string, object> playerResources = rt.ResultsRaw.GetSubtree("opponentResources");
			Dictionary<string, object> mapData = new Dictionary<string, object>();
			mapData.Add("Fixtures", rt.ResultsRaw.GetSubtree("opponentFixtures"));
			
			Dictionary<string, object> playerData = new Dictionary<string, object>();
			if (rt.ResultsRaw.ContainsKey("GuildMembership")){
				playerData["GuildMembership"] = rt.ResultsRaw.GetSubtree("GuildMembership");
			}
			playerData.Add("Heroes", rt.ResultsRaw.GetSubtree("opponentHeroes"));
			// The opponent's defense: the leaders and troops its heroes stand as.
			playerData.Add("DefenseLeaders", rt.ResultsRaw["opponentDefenseLeaders"]);
			playerData.Add("DefenseTroops", rt.ResultsRaw["opponentDefenseTroops"]);
			playerData.Add("ScreenName", rt.ResultsRaw["opponentScreenName"]);
			playerData.Add("Counters", rt.ResultsRaw["counters"]);
			playerData.Add("opponentTrophyCount", Convert.ToInt32(rt.ResultsRaw["opponentTrophyCount"]));
			playerData.Add("winTrophy", Convert.ToInt32(rt.ResultsRaw["winTrophy"]));
			playerData.Add("loseTrophy", Convert.ToInt32(rt.ResultsRaw["loseTrophy"]));

			SetupPvpScene(playerData, mapData, playerResources);
		}
	} // HandleOpponentData ()

	public void TryRevengePlayer(PvpBattleResult data) {
		// Opens a waiting screen. OnTryRevengeSuccess and OnTryRevengeFailed each close it before
		// opening their popup.
		WaitingScreen.OpenScreen(JB.Loc("loading"));
		ROTryGetPvpOpponentInfoTransaction trans = new ROTryGetPvpOpponentInfoTransaction(data);
		trans.queue();
	}

	public void OnTryRevengeSuccess(PvpBattleResult data) {
		WaitingScreen.CloseScreen(() => {
			// Opens the army chooser with the revenge result and no other setup data.
			AttackPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<AttackPopup>("PVPChooseArmyPopupNew", true, true);
			popup.Setup(data, null, null, null); }
		);
	}

	public void OnTryRevengeFailed(PvpBattleResult data, string reason) {
		WaitingScreen.CloseScreen(() => {
			OneButtonPopup failPopup = ServiceLocator.UIManager.OpenPopupImmediate<OneButtonPopup>("DefaultPopup", true, false);
			
			// Picks the body text by reason: Online and Shield have their own messages, and any
			// other reason gets the generic one. The battle log popup is queued to follow.
			switch (reason) {
			case "Online":
				failPopup.Setup(JB.Loc("revenge_fail_title"), JB.Loc("revenge_fail_body_online"), "OK", null, null, false);
				break;
				
			case "Shield":
				failPopup.Setup(JB.Loc("revenge_fail_title"), JB.Loc("revenge_fail_body_shield"), "OK", null, null, false);
				break;
				
			default:
				failPopup.Setup(JB.Loc("revenge_fail_title"), JB.Loc("revenge_fail_body"), "OK", null, null, false);
				break;
			}
			
			BattleLogPopup logPopup = ServiceLocator.UIManager.QueuePopup<BattleLogPopup>("GatehouseLogPopup", true, true);
			logPopup.Setup(GameState.Player.DefenseHistory);
		});
	}

	public void RevengePlayer(PvpBattleResult revengeTarget, List<string> heroIds, List<string> leaderIds, int lastPower, bool AreUnitsFullyStaffed) {
		// Sets up a revenge attack. The opponent is the attacker from the result, chargeOnInspect
		// is cleared so HandleOpponentData takes no find fee, and the inspect request names the
		// opponent. The attack_start stat is sent here with whatever DefenderPower and
		// FindAttempts hold from before.
		IsCombatRunning = true;
		TroopIds = heroIds;
		LeaderIds = leaderIds;
		AttackerPower = lastPower;

        this.AreUnitsFullyStaffed = AreUnitsFullyStaffed;
		OpponentId = revengeTarget.AttackerId;
		RevengeTarget = revengeTarget;
		IsVictorious = false;
		IsRevenge = true;
		chargeOnInspect = false;

		ServiceLocator.Stats.Count("pvp", "attack_start", AttackerPower.ToString(), DefenderPower.ToString(), FindAttempts.ToString(), AreHeroesFullyStaffed.ToString(), this.AreUnitsFullyStaffed.ToString());

        {
            MatchmakingInspectTransaction mit = new MatchmakingInspectTransaction(OpponentId);
            mit.SuccessCallback = HandleOpponentData;
            mit.queue();
        }
	} // RevengePlayer ()

	public void SetupPvpScene(Dictionary<string, object> playerData, Dictionary<string, object> mapData, Dictionary<string, object> resources) {
		// Coin and material totals and the trophy stakes go through Convert.ToInt32, so boxed
		// numbers of any numeric type are accepted.
		TotalDefenderCoins = Convert.ToInt32(resources["e_resource_coin"]);
		TotalDefenderMats = Convert.ToInt32(resources["e_resource_upgradematerials"]);

		TrophiesOnWin = Convert.ToInt32(playerData["winTrophy"]);
		TrophiesOnLose = Convert.ToInt32(playerData["loseTrophy"]);

		// Clamp trophies to 0
		double playerResourceTrophies = GameState.Player.GetResourceValue("e_resource_pvp_trophy");
		// The loss can't exceed what the player holds. With 12 trophies and a loseTrophy of 20 the
		// remainder is -8, so the loss becomes 12, and then -12 after the sign flip below.
		double remainder = playerResourceTrophies - this.TrophiesOnLose;
		if( remainder < 0.0 )
		{
			this.TrophiesOnLose = (int)playerResourceTrophies;
		}

		// From here TrophiesOnLose is a non-positive delta. GeneratePVPResult hands it out as the
		// attacker's change on defeat and as the defender's change on victory.
		TrophiesOnLose *= -1;
		OpponentTrophies = Convert.ToInt32(playerData["opponentTrophyCount"]);

		// Defender stuff - set the "remaining" versions to the max amounts
		TotalDefenderCoinsRemaining= TotalDefenderCoins;
		TotalDefenderMatsRemaining = TotalDefenderMats;


		// Builds fresh opponent objects each time. The map is loaded before EnsureDefenseHeroes
		// checks the player against it, and the scene switch comes last.
		OpponentMap = new Map();
		OpponentMap.loadFromServerData(mapData);
		OpponentPlayer = new Player();
		OpponentPlayer.loadFromServerData(playerData);
		OpponentPlayer.EnsureDefenseHeroes(OpponentMap);

		ServiceLocator.SceneManager.ShowScene("PvpMapScene");
	} // SetupPvpScene ()

	public void LoadCombatFromRequirement(Requirement req) {
		// Uses the requirement's counter name as the combat template id and its extra arguments as
		// preferred heroes.
		LoadCombatFromAutoConfig(req.CounterName, new List<string>(req.ExtraArguments));
	}

	public void LoadCombat(TriggerData data){
		// Each trigger flag is cast with as string, so a flag that is not a string becomes a null
		// entry.
		List<string> heroEvents = new List<string>();
		if (data.TriggerExtraFlags != null){
			foreach (object o in data.TriggerExtraFlags){
				heroEvents.Add(o as string);
			}
		}
		LoadCombatFromAutoConfig(data.ActionKey , heroEvents);
	} // LoadCombat ()

	public void LoadCombatFromAutoConfig(string entityTemplateId, List<String> preferredHeroes) {
		List<string> leaderIds = new List<string>();
		List<string> troopIds = new List<string>();

		// After Util.ParseTarget, each preferred entry is used as a hero id if the player owns
		// that id. Otherwise it is treated as a template id, and the first owned hero of that
		// template is taken. Entries that match nothing are skipped.
		if (preferredHeroes != null) {
			foreach (string preferredHero in preferredHeroes) {
				string hero = Util.ParseTarget(preferredHero);
				if (!troopIds.Contains(hero)) {
					if (GameState.Player.Heroes.ContainsKey(hero)) {
						troopIds.Add(hero);
					} else {
						foreach (KeyValuePair<string, EntityPersistentData> entry in GameState.Player.Heroes) {
							if (entry.Value.EntityTemplateId == hero) {
								troopIds.Add(entry.Key);
								break;
							}
						}
					}
				}
			}
		}

		// The remaining heroes, in dictionary order, fill leaderIds until it reaches ArmyMax.
		// Heroes already picked are skipped.
		int numTroops = (int)GameState.Player.GetCounterValue("ArmyMax");

		foreach (KeyValuePair<string, EntityPersistentData> hero in GameState.Player.Heroes) {
			if (leaderIds.Count >= numTroops) {
				break;
			}
			string heroID = hero.Key;
			if (!troopIds.Contains (heroID) && !leaderIds.Contains(heroID)) {
					leaderIds.Add(heroID);
			}
		}

		/* ===== RECORD THE COUNTS OF ALL UNITS ON THE MAP ==== */
		Dictionary<String, int> AttackUnits = new Dictionary<String, int>();
		// AttackUnits starts with every unit any war college can craft set to 0. Each stored unit
		// then adds 1 and is recorded in AttackUnitData by entity id. For example, shop [a, b]
		// with two stored a gives {a: 2, b: 0}.
		ServiceLocator.PvpManager.AttackUnits = AttackUnits;
		ServiceLocator.PvpManager.AttackUnitData = new Dictionary<string, EntityPersistentData>();

		List<EntityPersistentData> WarColleges = GameState.Map.WarColleges;
		foreach (EntityPersistentData building in WarColleges) {
			GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(building.EntityTemplateId);
			PvpCraftingComponent CraftingComponent = template.GetComponent<PvpCraftingComponent> ();

			foreach (string potentialUnit in CraftingComponent.Shop) {
				if (!AttackUnits.ContainsKey(potentialUnit)) {
					AttackUnits[potentialUnit] = 0;
				}
			}

			foreach (EntityPersistentData unit in building.PvpCrafting.StoredUnits.Values) {
				AttackUnits[unit.EntityTemplateId]++;
				ServiceLocator.PvpManager.AttackUnitData[unit.EntityId] = unit;
			}
		}
		// The lists go in by position: leaderIds becomes StartCombat's heroIds, which it stores as
		// TroopIds, and troopIds becomes its leaderIds.
		StartCombat(entityTemplateId, leaderIds, troopIds);
	}

	public void StartCombat(String entityTemplateId, List<String> heroIds = null, List<String> leaderIds = null, int playerPower = 0, bool AreUnitsFullyStaffed = false) {
		// PVE path. Both revenge flags are reset, and the start transaction is queued with the
		// unit ids gathered so far, before the food cost and unit consumption below.
		IsCombatRunning = true;
		WasRevenge = false;
		IsRevenge = false;
		GameLog.SessionLog ("Starting PVE Combat " + entityTemplateId);

		if (AttackUnitData == null) {
			AttackUnitData = new Dictionary<string, EntityPersistentData>();
		}

		// ToList copies the ids at this point, so the template's own offense units added further
		// down are not in the list sent.
		StartPVECombatTransaction trans = new StartPVECombatTransaction (entityTemplateId, AttackUnitData.Keys.ToList ());
		trans.queue ();


		AttackerPower = playerPower;

        this.AreUnitsFullyStaffed = AreUnitsFullyStaffed;
		CombatEntityTemplateId = entityTemplateId;

		/* ===== CONSUME THE FOOD COST ==== */
		GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName (entityTemplateId);
		CombatComponent combatComp = template.GetComponent<CombatComponent>();

		// Food comes from the template's FoodRequired, not from the tuning table used for PvP.
		GameState.Player.GrantResource("e_resource_food", -1 * combatComp.FoodRequired);
		ServiceLocator.EventManager.Track("e_resource_food", -1 * combatComp.FoodRequired, "PVE");

		/* ===== CONSUME THE ATTACK UNITS ==== */
		ConsumeAttackUnits ();

		CombatLog = new PvpBattleLog();
		IsVictorious = false;
		// When heroIds is given, TroopIds and startingHeroIds are the caller's own list, so heroes
		// added to TroopIds below also appear there. Without it, every hero owned at this point
		// becomes a troop.
		startingHeroIds = heroIds;
		TroopIds = (heroIds != null) ? heroIds : GameState.Player.Heroes.Keys.ToList();
		LeaderIds = leaderIds;

		/* ==== LOOT ==== */
		TotalDefenderCoins = (int)combatComp.GetLoot("e_resource_coin");
		TotalDefenderMats = (int)combatComp.GetLoot("e_resource_upgradematerials");
		TotalDefenderCoinsRemaining = TotalDefenderCoins;
		TotalDefenderMatsRemaining = TotalDefenderMats;

		OpponentPlayer = new Player();
		// The opponent player is built from the template's defense heroes, with no server data.
		OpponentPlayer.loadFromLocalData(combatComp.DefenseHeroes);

		int MaxLeaders = (int)GameState.Player.GetCounterValue("LeaderMax");

		/* OFFENSE HEROES*/
		if (combatComp.OffenseHeroes.Count > 0) {
			// Template offense heroes are loaded into the real player. Those marked isTemp join
			// the troops, and commanders among them move to the leaders while there is room under
			// LeaderMax. Creating LeaderIds here also skips the automatic leader fill below, and
			// DoExitCombat later removes every isTemp hero.
			GameState.Player.loadFromLocalData(combatComp.OffenseHeroes);
			
			foreach (KeyValuePair<string, EntityPersistentData> heroEntry in GameState.Player.Heroes) {
				if (heroEntry.Value.Stats.isTemp) {
					if (!TroopIds.Contains(heroEntry.Key)) {
						TroopIds.Add (heroEntry.Key);
					}
					if (heroEntry.Value.Stats.heroConfig.IsCommander) {
						if (LeaderIds == null) {
							LeaderIds = new List<string>();
						}
						if (LeaderIds.Count < MaxLeaders) {
							LeaderIds.Add(heroEntry.Key);
							TroopIds.Remove(heroEntry.Key);
						}
					}
				}
			}
		}
		
		/* OFFENSE UNITS */
		if (combatComp.OffenseUnits.Count > 0) {
			// Each offense unit entry adds its amount to AttackUnits and creates that many
			// entities, tagged with the entry's level and config and stored in AttackUnitData.
			// These are created after ConsumeAttackUnits, so they are never taken from the war
			// colleges.
			if (AttackUnits == null) {
				AttackUnits = new Dictionary<string, int>();
			}
			if (AttackUnitData == null) {
				AttackUnitData = new Dictionary<string, EntityPersistentData>();
			}
			
			foreach (CombatUnitElement unit in combatComp.OffenseUnits) {
				if (AttackUnits.ContainsKey (unit.Name)) {
					AttackUnits[unit.Name] += unit.Amount;
				} else {
					AttackUnits.Add (unit.Name, unit.Amount);
				}
				
				for (int i=0; i< unit.Amount; i++) {
					GameObject unitObject = ServiceLocator.EntityTemplates.createEntityByName(unit.Name);
					EntityPersistentData unitData = unitObject.GetData();
					unitData.Stats.EvolveLevelOverride = unit.Level;
					unitData.Stats.unitConfig = unit;
					string unitId = unitObject.GetEntityId();

					AttackUnitData[unitId] = unitData;
				}
			}
		}
		
		/* LEADERS */
		if (LeaderIds == null) {
			// Runs only when no leader list was given or created above. Every owned hero of the
			// template's PreferredLeader becomes a leader first, then troops move from the front
			// until LeaderMax is met. For example, a limit of 2 with troops [h1, h2, h3] and no
			// preferred leader gives leaders [h1, h2] and troops [h3].
			LeaderIds = new List<string>();
			
			if (combatComp != null && !String.IsNullOrEmpty(combatComp.PreferredLeader)) {
				foreach (KeyValuePair<string, EntityPersistentData> leader in GameState.Player.Heroes) {
					if (leader.Value.EntityTemplateId == combatComp.PreferredLeader) {
						if (!LeaderIds.Contains(leader.Key)) {
							LeaderIds.Add(leader.Key);
						}
						
						if (TroopIds.Contains(leader.Key)) {
							TroopIds.Remove(leader.Key);
						}
					}
				}
			}
			
			while (TroopIds.Count > 0 && LeaderIds.Count < MaxLeaders) {
				string championId = TroopIds[0];
				TroopIds.RemoveAt(0);
				LeaderIds.Add(championId);
			}
			
		}

		GameObject combatObject = ServiceLocator.EntityTemplates.getEntityTemplateByName(entityTemplateId);
		CombatComponent combat = combatObject.GetComponent<CombatComponent>();
		List<CombatHeroElement> heroes = combat.DefenseHeroes;
		int defenseHeroPower = 0;
		// DefenderPower is the sum of GetPower over a throwaway hero per defense entry: evolve
		// level 1, the XP required for its configured level, synced to its combat config. These
		// heroes are not added anywhere.
		for (int i=0; i<heroes.Count; i++) {
			EntityPersistentData hero = new EntityPersistentData();
			GameObject heroObject = ServiceLocator.EntityTemplates.getEntityTemplateByName(Util.ParseTarget(heroes[i].Name));
			StatisticsComponent heroStats = heroObject.GetComponent<StatisticsComponent>();
			hero.Stats = new StatisticsData();
			hero.Stats.isTemp = true;
			hero.Stats.CurrentEquipment = new List<string>();
			hero.Stats.EvolveLevel = 1;
			hero.Stats.XP = ServiceLocator.GrowthCurveManager.GetXpRequiredForHeroLevel(heroes[i].Level);
			hero.Stats.Traits = new Dictionary<string, int>();

			hero.Stats.SyncWithCombatConfig(heroes[i], heroStats);

			defenseHeroPower += (int)heroStats.GetPower(hero);
		}
		DefenderPower = defenseHeroPower;

		OpponentMap = new Map();
		// The opponent map comes from the template's defense units, and the scene switch happens
		// only after all combat fields are set.
		OpponentMap.loadFromLocalData(combatComp.DefenseUnits);
		ServiceLocator.SceneManager.ShowScene("PvpMapScene");
	}


	public void StartCombat(int myPower, int theirPower, string defenderName, bool UnitsStaffed = false) {
		// PvP path, run once the opponent scene is up.
		GameLog.SessionLog ("Starting PVP Combat");
		DefenderName = defenderName;

		// WasRevenge keeps the flag for later. IsRevenge itself is cleared at the end, after the
		// transaction has been built with it.
		WasRevenge = IsRevenge;
		// Use Food!
		int garrisonLevel = (int)GameState.Player.GetCounterValue("GarrisonLevel");
		int foodCost = ServiceLocator.GameTuningManager.GetFindOpponentFoodCost(garrisonLevel);
		GameState.Player.GrantResource("e_resource_food", foodCost * -1);
		ServiceLocator.EventManager.Track("e_resource_food", foodCost * -1, "PVP");

		// AttackUnitData, TroopIds and LeaderIds must already be set; a null one throws here or a
		// few lines below.
		ConsumeAttackUnits();

		IsVictorious = false;

		AttackerPower = myPower;
		DefenderPower = theirPower;
		AreUnitsFullyStaffed = UnitsStaffed;

		ServiceLocator.Stats.Count("pvp", "attack_start", AttackerPower.ToString(), DefenderPower.ToString(), FindAttempts.ToString(), AreHeroesFullyStaffed.ToString(), AreUnitsFullyStaffed.ToString());

		// Troops first, then leaders. This one list feeds both the attack quest hook and the start
		// transaction.
		List<string> heroList = TroopIds.ToArray().Concat (LeaderIds.ToArray ()).ToList();
		ServiceLocator.QuestManager.HandleHeroRequirementHook("HeroAttackRequirement",heroList,1);

		CombatLog = new PvpBattleLog();
		// Expects the active scene to be the PvpMapScene that SetupPvpScene switched to. The intro
		// plays before the transaction is queued.
		PvpMapScene scene = ServiceLocator.SceneManager.GetActiveScene() as PvpMapScene;
		scene.Intro();
		double revengeTimestamp = 0.0;
		// A revenge is marked used at once and its battle timestamp goes to the server; a plain
		// attack sends 0.
		if (RevengeTarget != null) {
			RevengeTarget.HasBeenRevenged = true;
			revengeTimestamp = RevengeTarget.BattleTimestamp;
		}
		StartCombatTransaction trans = new StartCombatTransaction(OpponentId, DefenderPower, heroList, AttackUnitData.Keys.ToList(), AttackUnits, IsRevenge, revengeTimestamp);
		trans.queue ();

		IsRevenge = false;
	} // StartCombat ()

	public void ShowUnderAttackPopup() {
		UnderAttackPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<UnderAttackPopup>("UnderAttackPopup", true, false);
		popup.Setup();
	} // ShowUnderAttackPopup ()

	public void HandleUnresolvedCombat() {
		// Forces the running flag on so that FinishCombat, which returns early when no fight is
		// running, settles a fight left open.
		IsCombatRunning = true;

		FinishCombat();
	}

	public void FinishCombat() {
		// PvP always queues the finish transaction and then hands out results. PVE does the same
		// unless the template has SkipVictory; in that case only the running flag is cleared, with
		// no result, popup or field reset.
		if(!IsCombatRunning)	return;
		
		if (IsPvp) {
			GameLog.SessionLog("Finished PVP");
			FinishCombatTransaction trans = new FinishCombatTransaction(IsVictorious);
			trans.queue();
			
			HandleFinishCombat();
		} else {
			bool shouldQueueTransaction = true;
			bool isCampaign = false;
			if (!String.IsNullOrEmpty(CombatEntityTemplateId)) {
				GameLog.SessionLog("Finished PVE " + CombatEntityTemplateId);
				GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName( CombatEntityTemplateId  );
				if (template.GetComponent<CombatComponent>().SkipVictory == true) {
					shouldQueueTransaction = false;
				}
				if (template.GetComponent<CombatComponent>().isCampaign == true) {
					isCampaign = true;
				}
				// The combat milestone is ended for any named PVE template, whether or not victory
				// is skipped.
				JB.EndCombatMilestone(CombatEntityTemplateId);
			}
			
			if(shouldQueueTransaction == true) {
				FinishPveCombatTransaction trans = new FinishPveCombatTransaction(CombatEntityTemplateId, IsVictorious);
				trans.queue();	
				HandleFinishCombat();
			} else {
				IsCombatRunning = false;
			}
		}
	} // FinishCombat ()
	
	protected PvpBattleResult GeneratePVPResult() {
		// A win always gives exactly one star. PvP wins give the attacker TrophiesOnWin and the
		// defender TrophiesOnLose, with the opponent's totals as loot; losses swap the two trophy
		// numbers. PVE sets no trophy deltas here.
		PvpBattleResult result = new PvpBattleResult();
		if (IsVictorious) {
			result.VictoryStars = 1;
			
			if (String.IsNullOrEmpty(CombatEntityTemplateId)) {
				result.DefenderTrophyDelta = TrophiesOnLose;
				result.AttackerTrophyDelta = TrophiesOnWin;
				result.TotalCoins = TotalDefenderCoins;
				result.TotalMaterials = TotalDefenderMats;

			} else {
				GameObject combatEntity = ServiceLocator.EntityTemplates.getEntityTemplateByName( CombatEntityTemplateId );
				CombatComponent combat = combatEntity.GetComponent<CombatComponent>();
				
				// For a PVE win, coins and materials are only recorded here for HandleFinishCombat
				// to grant. Every other loot entry is granted and tracked right here and listed in
				// ExtraRewards.
				foreach (CombatLootElement loot in combat.Loot) {
					if (loot.Name == "e_resource_coin") {
						result.TotalCoins = (int)loot.Amount;
					} else if (loot.Name == "e_resource_upgradematerials") {
						result.TotalMaterials = (int)loot.Amount;
					} else {
						result.ExtraRewards[loot.Name] = (int)loot.Amount;
						GameState.Player.GrantResource(loot.Name, loot.Amount);
						ServiceLocator.EventManager.Track(loot.Name, (int)loot.Amount, "PVE");
					}
				}
			}
		} else {
			if (String.IsNullOrEmpty(CombatEntityTemplateId)) {
				result.DefenderTrophyDelta = TrophiesOnWin;
				result.AttackerTrophyDelta = TrophiesOnLose;
			}
			result.VictoryStars = 0;
		}
		return result;
	}
	
	public void ConsumeAttackUnits() {
		// Removes each attack unit's entity id from the stored units of every war college on the
		// player's map.
		List<string> unitIds = AttackUnitData.Keys.ToList();
		List<EntityPersistentData> WarColleges = GameState.PlayerMap.WarColleges;
		foreach (string unitId in unitIds) {
			foreach (EntityPersistentData building in WarColleges) {
				building.PvpCrafting.StoredUnits.Remove(unitId);
			}
		}
	} // ConsumeAttackUnits

	public void HandleFinishCombat() {
		// Closes an open retreat popup before the result is shown.
		if (ServiceLocator.CombatManager.CombatHUD != null && ServiceLocator.CombatManager.CombatHUD.RetreatPopup != null) {
			ServiceLocator.CombatManager.CombatHUD.RetreatPopup.Close ();
		}

		PvpBattleResult result = GeneratePVPResult();

		if (result != null) {
			
			// The attacker's trophy delta, coins and materials are granted and tracked for PvP and
			// PVE alike, and the new trophy total is reported as the score.
			GameState.Player.GrantResource("e_resource_pvp_trophy", result.AttackerTrophyDelta);
			GameState.Player.GrantResource("e_resource_coin", result.TotalCoins);
			GameState.Player.GrantResource("e_resource_upgradematerials", result.TotalMaterials);
			
			ServiceLocator.EventManager.Track("e_resource_pvp_trophy", result.AttackerTrophyDelta, "PVP");
			ServiceLocator.EventManager.Track("e_resource_coin", result.TotalCoins, "PVP");
			ServiceLocator.EventManager.Track("e_resource_upgradematerials", result.TotalMaterials, "PVP");
			ServiceLocator.PlatformGamingNetworkManager.ReportScore((long)GameState.Player.GetResourceValue("e_resource_pvp_trophy"));
			// Without a combat log, no popup is shown and combat is left directly. With one, a PVE
			// win runs the CombatRequirement hook, completes finished quests for campaigns, and
			// shows the campaign popup when there are extra rewards. Other wins show the standard
			// victory popup, and any loss shows the defeat popup.
			if (CombatLog != null) {
                if (result.VictoryStars > 0) {
                    if (!IsPvp) {
                        bool isCampaign = false;
                        if (!String.IsNullOrEmpty(CombatEntityTemplateId)) {
                            GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName( CombatEntityTemplateId, false  );
                            if (template.GetComponent<CombatComponent>().isCampaign == true) {
                                isCampaign = true;
                            }
                        }
                        List<string> questIds = ServiceLocator.QuestManager.HandleRequirementHook("CombatRequirement",CombatEntityTemplateId,1);
                        if (isCampaign) {
                            tryCompleteQuest(questIds);
                        }
                        if (result.HasExtraRewards) {
                            PvpVictoryPopup popup2 = ServiceLocator.UIManager.OpenPopupImmediate<PvpVictoryPopup>("CampaignVictoryPopup", true, true);
                            popup2.Init(result);
                        } else {
                            PvpVictoryPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<PvpVictoryPopup>("PvpVictoryPopup", true, true);
                            popup.Init(result);
                        }
                    } else {
                        PvpVictoryPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<PvpVictoryPopup>("PvpVictoryPopup", true, true);
                        popup.Init(result);
                    }
				}
				else {
                    PvpVictoryPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<PvpVictoryPopup>("PVPDefeatPopup", true, true);
                    popup.Init(result);
				}
            } else {
                ExitCombat();
            }
		} else {
            ExitCombat();
		}
	} // HandleFinishCombat ()

    protected void tryCompleteQuest(List<string> questIds) {
        // Completes each listed quest that QuestManager reports as complete, looking the quest up
        // by template id.
        foreach (string questId in questIds) {
            if (ServiceLocator.QuestManager.IsQuestComplete(questId)) {
                EntityPersistentData quest = GameState.Player.GetQuestByEntityTemplateId(questId);
				ServiceLocator.QuestManager.CompleteQuest(quest.EntityId, false, false);
            }
        }
    }

	public void ExitCombat() {
		// Always asks DoExitCombat to return to MapScene.
		DoExitCombat (true);
	} // ExitCombat ()

	public void DoExitCombat(bool changeScenes) {
		// Does nothing when no fight is running, so a second call has no effect.
		if(!IsCombatRunning)	return;
		
		// Temporary heroes are collected first and removed afterwards, because removing from a
		// Dictionary while enumerating it throws.
		List<string> tempHeroes = new List<string>();
		
		foreach (KeyValuePair<string, EntityPersistentData> entry in GameState.Player.Heroes) {
			if (entry.Value.Stats.isTemp) {
				tempHeroes.Add(entry.Key);
			}
		}
		
		foreach (string entry in tempHeroes) {
			GameState.Player.Heroes.Remove(entry);
		}
		
		// Clears the per-fight fields, including CombatEntityTemplateId, so the next fight counts
		// as PvP unless the PVE StartCombat sets it again. Power, staffing and the troop and
		// leader lists are not reset here.
		IsCombatRunning = false;
		CombatLog = null;
		OpponentMap = null;
		OpponentPlayer = null;

		IsRevenge = false; // Can't call this UNLESS we're in combat. Theoretically, we should never have an invalid revenge flag
		RevengeTarget = null;

		AttackUnits = null;
		AttackUnitData = null;
		CombatEntityTemplateId = null;
		OpponentId = null;

		TotalDefenderCoins = 0;
		TotalDefenderMats = 0;
		TrophiesOnWin = 0;
		TrophiesOnLose = 0;
		OpponentTrophies = 0;

		// Changes to MapScene only when asked to and only while still in PvpMapScene.
		if (changeScenes && ServiceLocator.SceneManager.ActiveScene == "PvpMapScene") {
			ServiceLocator.SceneManager.ShowScene("MapScene");
		}
	} // DoExitCombat ()

	public bool IsDefending() {
		// Relies on the masterDefenseId cached by OnUserIdentified, IsFullyDefending or
		// SyncDefense. True only when that fixture's defense holds at least one hero.
		if (!string.IsNullOrEmpty(masterDefenseId) && 
		    GameState.Map.Fixtures[masterDefenseId].Defensive != null && 
		    GameState.Map.Fixtures[masterDefenseId].Defensive.HeroIds.Count > 0) {
			return true;
		} // if ()
		return false;
	} // IsDefending ()

	public bool IsFullyDefending() {
		// Rescans for the master defense and reads its leader and troop capacity from the
		// template.
		foreach (KeyValuePair<string, EntityPersistentData> entityEntry in GameState.Map.Fixtures) {
			GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(entityEntry.Value.EntityTemplateId);
			if (entityEntry.Value.Defensive != null && entityTemplate != null && entityTemplate.GetComponent<DefensiveComponent>().MasterDefense == true) {
				masterDefenseId = entityEntry.Key;
				DefenderLeaderCapacity = entityTemplate.GetComponent<DefensiveComponent>().LeaderCount;
				DefenderTroopCapacity = entityTemplate.GetComponent<DefensiveComponent>().DefenderCount;
				break;
			}
		} // foreach ()

		// With no master defense known this reports true. Otherwise both player lineups must be
		// non-null and at least as long as the capacities.
		if (string.IsNullOrEmpty(masterDefenseId)) {
			return true;
		} // if ()

		if (GameState.Player.DefenseLeaders == null || GameState.Player.DefenseLeaders.Count < DefenderLeaderCapacity) {
			return false;
		} // if ()

		if (GameState.Player.DefenseTroops == null || GameState.Player.DefenseTroops.Count < DefenderTroopCapacity) {
			return false;
		} // if ()

		return true;
	} // IsFullyDefending ()

	/// <summary>
	/// Fills the master defense from available heroes. It reports the result through StartDefending
	/// when anything changed or reportEvenIfNoDelta is set.
	/// </summary>
	public void SyncDefense(bool force = true, bool reportEvenIfNoDelta = false) {
		foreach (KeyValuePair<string, EntityPersistentData> entityEntry in GameState.Map.Fixtures) {
			GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(entityEntry.Value.EntityTemplateId);
			if (entityEntry.Value.Defensive != null && entityTemplate != null && entityTemplate.GetComponent<DefensiveComponent>().MasterDefense == true) {
				masterDefenseId = entityEntry.Key;
				DefenderLeaderCapacity = entityTemplate.GetComponent<DefensiveComponent>().LeaderCount;
				DefenderTroopCapacity = entityTemplate.GetComponent<DefensiveComponent>().DefenderCount;
				break;
			}
		} // foreach ()
		
		if (string.IsNullOrEmpty(masterDefenseId)) {
			return;
		} // if ()
		
		bool hasChanged = false;

		// With force true the lineup is rebuilt from empty lists; otherwise it starts from the
		// player's current lists.
		List<string> currDefenseLeaders = GameState.Player.DefenseLeaders;
		List<string> currDefenseTroops = GameState.Player.DefenseTroops;
		if (force) {
			currDefenseLeaders = new List<string>();
			currDefenseTroops = new List<string>();
		}

		// Ids no longer owned or no longer available are collected first and removed after the
		// loop, because a List can't change while it is enumerated.
		List<string> clearList = new List<string>();
		foreach (string leaderId in currDefenseLeaders) {
			if (!GameState.Player.Heroes.ContainsKey(leaderId)) {
				clearList.Add(leaderId);
				hasChanged = true;
			}else
			if(!GameState.Player.IsHeroAvailable(leaderId)){
				clearList.Add(leaderId);
				hasChanged = true;
			}
		} // foreach ()
		foreach (string leaderId in clearList) {
			currDefenseLeaders.Remove(leaderId);
		} // foreach ()
		clearList = new List<string>();
		foreach (string troopId in currDefenseTroops) {
			if (!GameState.Player.Heroes.ContainsKey(troopId)) {
				clearList.Add(troopId);
				hasChanged = true;
			}else
			if(!GameState.Player.IsHeroAvailable(troopId)){
				clearList.Add(troopId);
				hasChanged = true;
			}
		} // foreach ()
		foreach (string troopId in clearList) {
			currDefenseTroops.Remove(troopId);
		} // foreach ()
		
		// Candidates are taken in Util.HeroSortById order, leaders first and then troops, and a
		// hero never goes in both. For example, capacities of 2 leaders and 3 troops with
		// available heroes a to f give leaders [a, b] and troops [c, d, e].
		List<string> heroesKeys = GameState.Player.Heroes.Keys.ToList();
		heroesKeys.Sort(new Comparison<string>(Util.HeroSortById));

		for (int i = 0; i < heroesKeys.Count; i++) {
			if (currDefenseLeaders.Count >= DefenderLeaderCapacity) {
				break;
			}
			string newHero = heroesKeys[i];
			if (!currDefenseLeaders.Contains(newHero) && !currDefenseTroops.Contains(newHero) && GameState.Player.IsHeroAvailable(newHero)) {
				currDefenseLeaders.Add(newHero);
				hasChanged = true;
			}
		} // foreach ()

		for (int i = 0; i < heroesKeys.Count; i++) {
			if (currDefenseTroops.Count >= DefenderTroopCapacity) {
				break;
			}
			string newHero = heroesKeys[i];
			if (!currDefenseLeaders.Contains(newHero) && !currDefenseTroops.Contains(newHero) && GameState.Player.IsHeroAvailable(newHero)) {
				currDefenseTroops.Add(newHero);
				hasChanged = true;
			}
		} // foreach ()
		
		// With force true, any hero added counts as a change, so the lineup is sent whenever at
		// least one available hero exists.
		if (hasChanged || reportEvenIfNoDelta) {
			StartDefending (masterDefenseId, currDefenseLeaders, currDefenseTroops);
		} // if ()
	} // SyncDefense ()

	public static int DefenseStaffingSort(string s1, string s2) {
		// Orders by higher level first, then by custom name through String.Compare. Both ids must
		// be keys of the player's heroes.
		EntityPersistentData hero1 = GameState.Player.Heroes[s1];
		EntityPersistentData hero2 = GameState.Player.Heroes[s2];
		
		// Sort by level
		if (hero1.Stats.Level > hero2.Stats.Level) {
			return -1;
		} else if (hero1.Stats.Level < hero2.Stats.Level) {
			return 1;
		}


		return String.Compare(hero1.Stats.CustomName, hero2.Stats.CustomName);
	}

	public void StartDefending(string buildingId, List<string> leaderIds, List<string> troopIds) {
		// Quest hooks run for leaders and troops, then the player's lineups are set to these same
		// list objects.
		ServiceLocator.QuestManager.HandleHeroRequirementHook("HeroDefendRequirement",leaderIds,1);
		ServiceLocator.QuestManager.HandleHeroRequirementHook("HeroDefendRequirement",troopIds,1);

		GameState.Player.DefenseLeaders = leaderIds;
		GameState.Player.DefenseTroops = troopIds;

		GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(GameState.Map.Fixtures[buildingId].EntityTemplateId);

		// The map display is updated only while MapScene is active and the gatehouse object is
		// found there: its interaction refreshes, and the building's HeroIds become leaders
		// followed by troops. The transaction is queued in every case.
		MapScene scene = ServiceLocator.SceneManager.GetActiveScene() as MapScene;
		if (scene != null) {
			GameObject gatehouse = scene.GetFixtureByPosition(GameState.Map.Fixtures[buildingId].Fixture.XPos, GameState.Map.Fixtures[buildingId].Fixture.YPos);
			if (gatehouse != null) {
				gatehouse.GetComponent<DefensiveInteraction>().UpdateInteraction();
				foreach (EntityPersistentData entry in GameState.Map.DefenseBuildings) {
					if (entry.EntityId != buildingId) { continue; }

					if (entry.Defensive != null && entry.Defensive.HeroIds != null) {
						entry.Defensive.HeroIds.Clear();
						entry.Defensive.HeroIds.AddRange(leaderIds);
						entry.Defensive.HeroIds.AddRange(troopIds);
					} // if ()
				} // foreach ()
			} // if ()
		} // if ()

		StartDefendingTransaction trans = new StartDefendingTransaction(buildingId, leaderIds, troopIds);
		trans.queue();
	}

	public void ShowDefendResults(List<string> heroes, int xpReward)
	{
		// Grants the account XP before opening the popup; ShowNewDefendResults passes 0.
		GameState.Player.GrantResource("e_resource_accountxp", xpReward);
		
		DefenseCompletePopup popup = ServiceLocator.UIManager.OpenPopupImmediate<DefenseCompletePopup>("GatehouseDefendCompletePopup", true, true);
		popup.Setup(heroes, xpReward);
	} // ShowDefendResults ()

	/// <summary>
	/// Shows the defense's heroes once there are battles at the player's defense that this device
	/// has not shown yet; the popup leads on to the battle log.
	/// </summary>
	public void ShowNewDefendResults() {
		// The newest battle timestamp is compared with the one saved in PlayerPrefs as a string.
		// An empty history yields 0, which never beats the default 0, so no popup opens. The new
		// timestamp is saved before the popup opens, and only lineup ids the player still owns are
		// shown.
		double seen = Convert.ToDouble(PlayerPrefs.GetString("LastDefenseSeen", "0"));
		double newest = GameState.Player.DefenseHistory.Select(b => b.BattleTimestamp).DefaultIfEmpty(0).Max();
		if (newest > seen) {
			PlayerPrefs.SetString("LastDefenseSeen", newest.ToString());
			ShowDefendResults(GameState.Player.DefenseLeaders.Concat(GameState.Player.DefenseTroops).Where(id => GameState.Player.Heroes.ContainsKey(id)).ToList(), 0);
		}
	} // ShowNewDefendResults ()

	public List<string> DefenseBuildingIds {
		get {
			// Includes every fixture with a Defensive record, not just the master defense, in a
			// new list each call.
			List<string> builds = new List<string>();
			foreach (string entityId in GameState.Map.Fixtures.Keys) {
				if (GameState.Map.Fixtures[entityId].Defensive != null) {
					builds.Add(entityId);
				}
			} // foreach ()

			return builds;
		}
	} // DefenseBuildingIds ()

	public int TotalDefenseCapacity {
		get {
			// Adds DefenderCount plus LeaderCount for each defense fixture. Fixtures whose
			// template has no DefensiveComponent add nothing.
			int capacity = 0;
			foreach (string buildingId in DefenseBuildingIds) {
				var template = ServiceLocator.EntityTemplates.getEntityTemplateByName(GameState.Map.Fixtures[buildingId].EntityTemplateId);
				DefensiveComponent component = template.GetComponent<DefensiveComponent>();
				if (component == null) { continue; }

				capacity += component.DefenderCount + component.LeaderCount;
			} // foreach ()

			return capacity;
		}
	} // TotalDefenseCapacity
} // PvpManager ()
