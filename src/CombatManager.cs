/*
 * Runs a real-time battle between an offense and a defense CombatTeam. Init resets all state and,
 * outside PvP, reads per-combat rules from an entity template; Start seeds hate values, opens the
 * first RoundBattleLog and starts the AI; Update then ticks both teams only while started, active,
 * unpaused and outside bullet time. Pause and bullet time are separate layers, and bullet time
 * stays on while any entry in its list holds it. Scripted triggers act on the fight through
 * ProcessCombatControlAction, and health changes recorded in the round log are shown by
 * UpdateHealth. Ending runs OnCombatEnd, then Finish, then ShutDown, with the one-shot onResume
 * callback bridging scripted outcomes to Finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CombatManager
{
	/// <summary>
	/// Shared battle log text for all instances. Init overwrites it with a header, and Log appends
	/// to it only while GenerateLog is set.
	/// </summary>
	public static string log = string.Empty;

	public static bool GenerateLog;

    public int CombatVersion = 2;
	/// <summary>
	/// Scales actionBeat, so a speed of 2 gives 0.7 and the default of 1 gives 0.35.
	/// </summary>
	public float BattleSpeed = 1f;
	public bool Stagger = true;
	public int Mode = 1;

	public TraitMode HeroTraitMode = TraitMode.Button;

    public const string PHASE_TRAITS = "Traits";
    public const string PHASE_ATTACK = "Attack";
    public const string PHASE_PILLAGE = "Pillage";

	public bool IsVideoAvailable;
	public CombatTeam Offense;
	public CombatTeam Defense;
	public int NumStars;
	public bool IsTest;
	public bool ShowRounds;
	public bool ShowTraits;
	public bool ShowGrid;
	public bool IsAbilityTest;

	public bool AllowOffenseTraits;
	public bool AllowDefenseTraits;
	public bool AllowOffenseAbilities;
	public bool AllowDefenseAbilities;

	public string OffenseFormation;
	public string DefenseFormation;

	public bool AnimationsOnly;

    public const string COUNTER_OFFENSE_HEROES_TOTAL = "OffenseHeroesTotal";
    public const string COUNTER_DEFENSE_HEROES_TOTAL = "DefenseHeroesTotal";
    public const string COUNTER_OFFENSE_HEROES_DEAD = "OffenseHeroesDead";
    public const string COUNTER_DEFENSE_HEROES_DEAD = "DefenseHeroesDead";
    
	public Dictionary<string, double> Counters; // Any and all counters (generic script-defined or counters above) are stored in this dictionary for tracking purposes

	/// <summary>
	/// Counts OnTeamLoaded calls since Init. Formations are built when it reaches exactly 2.
	/// </summary>
	protected int loadedTeams;

	public TraitMode CreatureTraitMode;

	/// <summary>
	/// Lifecycle flags: Start sets isStarted and isActive, OnCombatEnd sets isEnded, Finish sets
	/// both isEnded and isFinished, and ShutDown clears isActive. Init resets all of them.
	/// </summary>
	public bool isPaused
	{
		get;
		protected set;
	}

	public bool isBulletTime
	{
		get;
		protected set;
	}

	public bool isStarted
	{
		get;
		protected set;
	}

	public bool isActive
	{
		get;
		protected set;
	}

	public bool isEnded
	{
		get;
		protected set;
	}

	public bool isFinished
	{
		get;
		protected set;
	}

	/// <summary>
	/// Log for the round in progress. StartRealtimeCombat creates it and also appends it to the
	/// PvpManager combat log, and health, meter and ward values are read from and written to it by
	/// id.
	/// </summary>
	public RoundBattleLog round
	{
		get;
		protected set;
	}

	public CombatComponent CombatConfig;

	protected float roundBeat = 1f;

	protected float actionBeat
	{
		get
		{
			return this.BattleSpeed * 0.35f;
		}
	}

	/// <summary>
	/// Init resets this to 0. recalculateHealth uses 0 to seed health from max HP; any other value
	/// copies values from the previous round log.
	/// </summary>
	protected int roundIndex;

	public RoundBattleLog CurrentRound
	{
		get
		{
			return round;
		}
	}

	public int CurrentRoundIndex
	{
		get
		{
			return roundIndex;
		}
	}

	/// <summary>
	/// Rebuilt by ResetActionPump and destroyed by KillActionPump, so at most one pump is held at a
	/// time.
	/// </summary>
	protected PumpQueue actionPump;

	protected List<TraitLog> abilitiesFired;

	/// <summary>
	/// One-shot callback that CheckOnResume runs and clears. TriggerOnStart and OnCombatEnd both
	/// assign it, so a later assignment replaces one that is still pending.
	/// </summary>
	protected TimeoutHandler onResume;

	/// <summary>
	/// Entries currently holding bullet time. The mode is on exactly while this list is non-empty.
	/// </summary>
	protected List<CombatEntryComponent> bulletTime;

	protected PvpMapScene map;

	protected Dictionary<string, Vector3> assetOffsets;

	public GameObject CombatEntityTemplate;

	public static void Log(string msg)
	{
		if (GenerateLog) {
			log += msg + "\n";
		}
	}

	/// <summary>
	/// Must run before the teams load and before Start. It resets flags, collections, counters and
	/// both teams, sets default permissions and formation names, and outside PvP replaces them with
	/// the values in the CombatComponent of the template named by PvpManager.
	/// </summary>
	public void Init()
	{
		log = "))) BATTLE LOG (((\n";

		loadedTeams = 0;
		roundIndex = 0;
		round = null;
		isPaused = false;
		isBulletTime = false;
		isStarted = false;
		isActive = false;
		isEnded = false;
		isFinished = false;
		abilitiesFired = new List<TraitLog>();
		onResume = null;
		bulletTime = new List<CombatEntryComponent>();
		assetOffsets = new Dictionary<string, Vector3>();
		// Null if the active scene is not a PvpMapScene. Many methods here use map without
		// checking it.
		map = ServiceLocator.SceneManager.GetActiveScene() as PvpMapScene;

		Counters = new Dictionary<string, double>();

		// Kills any pump left over from a previous fight before the new teams are built.
		KillActionPump();

		Offense = new CombatTeam(true);
		Defense = new CombatTeam(false);

		NumStars = 0;

		AllowOffenseTraits = true;
		AllowDefenseTraits = true;
		AllowOffenseAbilities = true;
		AllowDefenseAbilities = true;

		OffenseFormation = "e_formation_attack_01";
		DefenseFormation = "e_formation_defend_01";
		
		AnimationsOnly = false;

		// In PvP, CombatEntityTemplate and CombatConfig keep whatever value they already hold.
		// While the template is null, TriggerOnStart and HandleCombatTrigger do nothing.
		if (!ServiceLocator.PvpManager.IsPvp) {
			CombatEntityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(ServiceLocator.PvpManager.CombatEntityTemplateId);
			CombatComponent comp = CombatConfig = CombatEntityTemplate.GetComponent<CombatComponent>();

			AllowOffenseTraits = comp.AllowOffenseTraits;
			AllowDefenseTraits = comp.AllowDefenseTraits;
			AllowOffenseAbilities = comp.AllowOffenseAbilities;
			AllowDefenseAbilities = comp.AllowDefenseAbilities;

			// An empty or null formation name in the component keeps the default name set above.
			if (!string.IsNullOrEmpty(comp.OffenseFormation)) OffenseFormation = comp.OffenseFormation;
			if (!string.IsNullOrEmpty(comp.DefenseFormation)) DefenseFormation = comp.DefenseFormation;
		}
	}

	/// <summary>
	/// Tears down after a fight: stops the pump, clears both teams, drops the map reference and
	/// resets the ability-test and global immortality flags.
	/// </summary>
	public void Clear()
	{
		KillActionPump();

		Offense.Clear();
		Defense.Clear();

		map = null;

		IsAbilityTest = false;
		GameConstants.IMMORTAL_KOMBAT = false;
	}

	public void Update()
	{
		if (isStarted && !isPaused && !isBulletTime && isActive) {
			Offense.Update();
			Defense.Update();
		}
	}

	/// <summary>
	/// Kills every defense entry at once. It zeroes the entry's health in the current round, fires
	/// the death-blow and death hooks, and removes the id from the active hero and unit lists.
	/// CurrentRound must already exist, so this only works after StartRealtimeCombat. It does not
	/// call OnCombatEnd.
	/// </summary>
	public void AutoWin()
	{
		foreach (KeyValuePair<string, CombatEntryComponent> entry in Defense.Entries) {
			CurrentRound.SetHealth(entry.Key, 0);

			entry.Value.OnDeathBlow();
			entry.Value.OnDeath();

			if (Defense.ActiveHeroes.Contains(entry.Key))
				Defense.ActiveHeroes.Remove(entry.Key);

			if (Defense.ActiveUnits.Contains(entry.Key))
				Defense.ActiveUnits.Remove(entry.Key);
		}
	}

	/// <summary>
	/// Resolves the trigger's Target string to an entry. It first looks for persistent data among
	/// the player's heroes, then the opponent's heroes, then the attack unit data keyed by id. If
	/// no data is found, it matches by template name or config ID. Returns null when there is no
	/// Target or no match.
	/// </summary>
	public CombatEntryComponent GetTargetForTrigger(TriggerData trigger)
	{
		if (trigger.Params.ContainsKey("Target")) {
			string target = trigger.Params["Target"] as string;

			EntityPersistentData data = GameState.Player.ParseHero(target);
			if (data == null) data = ServiceLocator.PvpManager.OpponentPlayer.ParseHero(target);

			if (data == null && ServiceLocator.PvpManager.AttackUnitData != null && ServiceLocator.PvpManager.AttackUnitData.ContainsKey(target)) {
				data = ServiceLocator.PvpManager.AttackUnitData[target];
			}

			if (data == null) {
				// Offense is searched before defense, and the first entry whose template Inherits
				// name or hero/unit config ID equals the target wins.
				foreach (KeyValuePair<string, CombatEntryComponent> entry in Offense.Entries) {
					if (entry.Value.EntityTemplate.GetComponent<JuiceboxGameObjectComponent>().Inherits == target || CheckCombatConfigId(entry.Value, target)) {
						return entry.Value;
					}
				}

				foreach (KeyValuePair<string, CombatEntryComponent> entry in Defense.Entries) {
					if (entry.Value.EntityTemplate.GetComponent<JuiceboxGameObjectComponent>().Inherits == target || CheckCombatConfigId(entry.Value, target)) {
						return entry.Value;
					}
				}
			}

			// Data matches by reference, so only the entry built from that same persistent data
			// object is returned.
			if (data != null) {

				foreach (KeyValuePair<string, CombatEntryComponent> entry in Offense.Entries) {
					if (entry.Value.Data == data) return entry.Value;
				}

				foreach (KeyValuePair<string, CombatEntryComponent> entry in Defense.Entries) {
					if (entry.Value.Data == data) return entry.Value;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// A hero config with an ID takes precedence. For example, if the hero ID is "a" and the unit
	/// ID is "b", asking for "b" returns false because the unit ID is never checked.
	/// </summary>
	public bool CheckCombatConfigId(CombatEntryComponent entry, string id) {
		if (entry.Data != null && entry.Data.Stats != null) {
			StatisticsData stats = entry.Data.Stats;
			if (stats.heroConfig != null && stats.heroConfig.ID != null) {
				return stats.heroConfig.ID == id;
			} else if (stats.unitConfig != null && stats.unitConfig.ID != null) {
				return stats.unitConfig.ID == id;
			}
		}
		return false;
	}

	/// <summary>
	/// The target is resolved once up front, even for actions that ignore it. Each action that
	/// needs a target does nothing when none is found, and an unknown ActionKey does nothing.
	/// </summary>
	public void ProcessCombatControlAction(TriggerData trigger)
	{
		CombatEntryComponent entry = GetTargetForTrigger(trigger);

		switch (trigger.ActionKey) {
			case "FillHealth": {
                if (entry != null) {
                    // The float max HP is truncated, so 120.9 is stored as 120.
                    int maxHp = (int)GetEntryMaxHp(entry.EntityId);
                    round.SetHealth(entry.EntityId, maxHp);
                }
			}
			break;

			case "StartBulletTime": {
				if (entry != null) {
					StartBulletTime(entry);
				}
			}
			break;

			case "FireAbility": {
                if (entry != null) {
                    // A hero with an AI routine is switched into its ability state and lets the
                    // routine fire the ability. Other entries fire at once.
                    if (entry.gameObject.HasComponent<CombatHeroAIRoutine>()) {
                        entry.gameObject.GetComponent<CombatHeroAIRoutine>().SetState(BaseAIRoutine.AIState.UseAbility);
                    }
                    else {
                        entry.FireAbility();
                    }
                }
			}
			break;

			case "PauseAI": {
				if (entry != null) {
					entry.KillAI();
				}
			}
			break;

			case "ResumeAI": {
				if (entry != null) {
					entry.InitAI();
				}
			}
			break;

			case "Focus": {
				if (entry != null) {
					map.FocusOnTarget(entry);
				}
			}
			break;

			case "LockCameraOnTarget": {
				if (entry != null) {
					map.SetCameraFocus(entry);
				}
			}
			break;

			case "ClearCameraLock": {
				map.ClearCameraFocusLock();
			}
			break;

			case "ZoomOut": {
				float time = 1f;

				if (trigger.Params.ContainsKey("Time")) {
					time = (float)Convert.ToDouble(trigger.Params["Time"]);
				}

				map.ZoomOut(time);
			}
			break;

			case "Pause": {
				Pause(true);
			}
			break;

			case "Resume": {
				// Ignored once Finish has run.
				ResumeFromScript();
			}
			break;

			case "Exit": {
				ServiceLocator.PvpManager.ExitCombat();
			}
			break;

			// A missing Target leaves template empty, which matches every living defender. Health
			// defaults to 1 and is truncated, so 0.9 becomes 0. Defenders whose health bar already
			// reads zero are skipped.
			case "SetDefenderHealth": {
				if (ServiceLocator.CombatManager.Defense.Entries != null) {

					string template = string.Empty;
					if (trigger.Params.ContainsKey("Target")) {
						template = trigger.Params["Target"].ToString();
					}

					int value = 1;
					if (trigger.Params.ContainsKey("Health")) {
						value = (int)Convert.ToDouble(trigger.Params["Health"]);
					}

					foreach (KeyValuePair<string, CombatEntryComponent> pair in ServiceLocator.CombatManager.Defense.Entries) {
						if (!ServiceLocator.CombatManager.IsDead(pair.Key)) {
							if (pair.Value.EntityTemplateId == template || template == string.Empty) {
								ServiceLocator.CombatManager.CurrentRound.SetHealth(pair.Key, value);
							}
						}
					}
				}
			}
			break;

			// Each extra flag names a unit template. ActionQuantity copies of it are created and
			// added both to the count and to the per-entity data, and the whole data set is then
			// handed to the map.
			case "AddOffenseUnits": {

				if (ServiceLocator.PvpManager.AttackUnits == null) {
					ServiceLocator.PvpManager.AttackUnits = new Dictionary<string, int>();
				}

				if (ServiceLocator.PvpManager.AttackUnitData == null) {
					ServiceLocator.PvpManager.AttackUnitData = new Dictionary<string, EntityPersistentData>();
				}

				foreach (string units in trigger.TriggerExtraFlags) {

					if (!ServiceLocator.PvpManager.AttackUnits.ContainsKey(units)) {
						ServiceLocator.PvpManager.AttackUnits.Add(units, 0);
					}

					// Update attack units list
					ServiceLocator.PvpManager.AttackUnits[units] += (int)trigger.ActionQuantity;

					// Add attack units to data
					for (int i = 0; i < trigger.ActionQuantity; i++) {
						GameObject go = ServiceLocator.EntityTemplates.createEntityByName(units);
						// Keyed by the new entity's id, so each copy gets its own data entry.
						ServiceLocator.PvpManager.AttackUnitData[go.GetEntityId()] = go.GetData();
					}
				}

				// Add attack units to map
				map.AddAttackUnitsToMap(ServiceLocator.PvpManager.AttackUnitData);

				// Until the player completes FTUE, AnimationsOnly makes UpdateHealth return early,
				// so health bars stop changing.
				if (!GameState.Player.HasCompletedFTUE)
				{
					AnimationsOnly = true;
				}
			}
			break;
		}
	}

	/// <summary>
	/// Stores the callback and fires the OnCombatStart script. The callback runs on the next Resume
	/// call through CheckOnResume. Without a combat template, the callback is neither stored nor
	/// run.
	/// </summary>
	public void TriggerOnStart(TimeoutHandler callback)
	{
		if (CombatEntityTemplate != null) {
			onResume = callback;
			ServiceLocator.TriggerManager.HandleTrigger(CombatEntityTemplate, "OnCombatStart");
		}
	}

	/// <summary>
	/// Forwards an entry event to the combat template's scripts with HeroData, HeroID and Entry
	/// parameters. It is suppressed once the fight has ended, while paused and while a UI hook
	/// runs. The ability-ready HUD update happens before the data check, so it still runs for
	/// entries without data.
	/// </summary>
	public void HandleCombatTrigger(CombatEntryComponent entry, string trigger)
	{
		if (CombatEntityTemplate != null && entry != null && !isEnded && !isPaused && !ServiceLocator.UIHookManager.IsRunningHook()) {

			if (trigger == "OnCombatEntryAbilityReady") {
				CombatHUD.ShowAbilities();
			}

			EntityPersistentData data = entry.Data;

			if (data != null) {
				Dictionary<string, object> heroData = new Dictionary<string, object>();
				heroData["HeroData"] = data;
				heroData["HeroID"] = entry.EntityId;
				heroData["Entry"] = entry;

				ServiceLocator.TriggerManager.HandleTrigger(CombatEntityTemplate, trigger, heroData);
			}
		}
	}

	/// <summary>
	/// The order matters: hate is seeded from tile positions before StartRealtimeCombat starts the
	/// AI, and the HUD timer starts before the round opens.
	/// </summary>
	public void Start()
	{
		isStarted = true;
		isActive = true;

		InitHate();

		CombatEntryComponent.OnCombatStart();

		CombatHUD.StartTimer();

		StartRealtimeCombat();
	}

	/// <summary>
	/// Does nothing if already paused. The timer is paused only once combat has started, because
	/// before Start it is not running.
	/// </summary>
	public void Pause(bool pauseAnimations = true)
	{
		if (!isPaused) {
			isPaused = true;

			Offense.Pause(pauseAnimations);
			Defense.Pause(pauseAnimations);

			if (isStarted) {
				CombatHUD.PauseTimer();
			}
		}
	}

	/// <summary>
	/// Unpauses only a paused fight that has not ended. The timer stays stopped during bullet time
	/// because bullet time holds its own timer pause. CheckOnResume runs on every call, even when
	/// nothing was paused.
	/// </summary>
	public void Resume()
	{
		if (isPaused && !isEnded) {
			isPaused = false;

			Offense.Resume();
			Defense.Resume();

			if (isStarted && !isBulletTime) {
				CombatHUD.ResumeTimer();
			}

            if (map != null) 
			    map.EnableAllTouchInteractions();
		}

		CheckOnResume();
	}

	/// <summary>
	/// The first entry to join switches on the global effects: sound low-pass, team bullet time,
	/// the timer pause and the dark overlay. Later entries only join the list. The entry's flag is
	/// set even if it is already listed.
	/// </summary>
	public void StartBulletTime(CombatEntryComponent entry)
	{
		entry.IsCausingBulletTime = true;

		if (!bulletTime.Contains(entry)) {

			if (bulletTime.Count == 0) {
				isBulletTime = true;

				ServiceLocator.SoundManager.LowPass = true;

				Offense.BulletTime();
				Defense.BulletTime();

				CombatHUD.PauseTimer();

				LightsOff();
			}

			bulletTime.Add(entry);
		}
	}

	/// <summary>
	/// Effects are undone only when the last holder leaves. Teams and the timer resume only if no
	/// ordinary pause is in force, otherwise Resume handles them later.
	/// </summary>
	public void EndBulletTime(CombatEntryComponent entry)
	{
		entry.IsCausingBulletTime = false;

		if (bulletTime.Contains(entry)) {
			bulletTime.Remove(entry);

			if (bulletTime.Count == 0) {
				isBulletTime = false;

				LightsOn();

				ServiceLocator.SoundManager.LowPass = false;

				if (!isPaused) {
					Offense.Resume();
					Defense.Resume();

					CombatHUD.ResumeTimer();
				}
			}
		}
	}

	public void ResumeFromScript()
	{
		if (!isFinished) {
			Resume();
		}
	}

	/// <summary>
	/// Clears the field before invoking, so a callback that assigns a new onResume keeps it, and a
	/// nested Resume cannot run the same callback twice.
	/// </summary>
	public void CheckOnResume()
	{
		if (onResume != null) {
			TimeoutHandler callback = onResume;
			onResume = null;
			callback();
		}
	}

	/// <summary>
	/// The round must exist before recalculateHealth writes into it, and the pump is reset before
	/// the AI starts. The end check runs last so that every entry is seeded first.
	/// </summary>
	public void StartRealtimeCombat()
	{
		if (ShowGrid) {
			map.Terrain.ToggleGuideLayer(true);

			// Looks the layer up by name, so it expects a GroundLayer object that has a Border
			// child.
			GameObject groundLayer = GameObject.Find("GroundLayer");
			groundLayer.transform.Find("Border").transform.gameObject.SetActive(false);
		}

		round = new RoundBattleLog();
		ServiceLocator.PvpManager.CombatLog.RoundLogs.Add(round);

		recalculateHealth();

		ResetActionPump();

		Offense.InitAI();
		Defense.InitAI();

		// A town with no defenders is beaten as soon as the fight starts.
		if (CombatEndConditions) {
			OnCombatEnd();
		}
	}

	public bool CombatEndConditions
	{
		get
		{
			// True when either team is defeated, so the fight ends as soon as one side is gone.
			return (Offense.IsDefeated || Defense.IsDefeated);
		}
	}

	/// <summary>
	/// Runs once per activation. Teams are resumed first to leave bullet time, then Pause(false)
	/// marks the fight paused without pausing animations; if isPaused is already set, that call
	/// does nothing. The HUD transitions out 0.4 seconds later.
	/// </summary>
	public void ShutDown()
	{
		if (!isActive) return;
		
		isActive = false;
		isBulletTime = false;

		LightsOn();

		Offense.Resume();
		Defense.Resume();

		Pause(false);

		CombatHUD.StopTimer();

		Offense.ShutDown();
		Defense.ShutDown();

		SetTimeout(0.4f, delegate() {

			CombatHUD.TransitionOut();
		});
	}

	/// <summary>
	/// Runs once. Defense defeat is checked first, so if both sides fall it counts as a victory,
	/// and happiness moves by one either way. Outside PvP, the HUD is hidden, Finish is stored as
	/// onResume, and the victory or defeat script fires; Finish then waits until something calls
	/// Resume. In PvP it finishes at once.
	/// </summary>
	public void OnCombatEnd()
	{
		if (isEnded) return;
		isEnded = true;

		if (Defense.IsDefeated) {
			ServiceLocator.PvpManager.IsVictorious = true;
			GameState.Player.Happiness++;
		} else if (Offense.IsDefeated) {
			GameState.Player.Happiness--;
		}

		if (!ServiceLocator.PvpManager.IsPvp) {
			CombatHUD.gameObject.SetActive(false);

			onResume = new TimeoutHandler(() => Finish());

			GameObject combat = ServiceLocator.EntityTemplates.getEntityTemplateByName(ServiceLocator.PvpManager.CombatEntityTemplateId);

			if (Offense.IsDefeated) {
				ServiceLocator.TriggerManager.HandleTrigger(combat, "OnCombatDefeat");
			} else {
				ServiceLocator.TriggerManager.HandleTrigger(combat, "OnCombatVictory");
			}
		} else {
			Finish();
		}
	}

	/// <summary>
	/// Guarded by isFinished. It also sets isEnded so that HandleCombatTrigger and Resume stop
	/// acting, then shuts down and hands control to PvpManager.
	/// </summary>
	public void Finish(bool doDelay = true)
	{
		if (isFinished) return;
		isFinished = true;
		isEnded = true;

		ShutDown();

		ServiceLocator.PvpManager.FinishCombat();
	}

	/// <summary>
	/// Raises the overlay at the top layer depth and dims every entry on both teams. LightsOn
	/// reverses both steps.
	/// </summary>
	public void LightsOff()
	{
		map.ShowOverlay(PvpMapScene.TOP_LAYER_DEPTH);

		foreach (CombatEntryComponent entry in Offense.Entries.Values) {
			entry.LightsOff();
		}

		foreach (CombatEntryComponent entry in Defense.Entries.Values) {
			entry.LightsOff();
		}

	}

	public void LightsOn()
	{
		map.RemoveOverlay();

		foreach (CombatEntryComponent entry in Offense.Entries.Values) {
			entry.LightsOn();
		}

		foreach (CombatEntryComponent entry in Defense.Entries.Values) {
			entry.LightsOn();
		}

	}

	/// <summary>
	/// At round 0, each id gets its truncated max HP and a ward of 0. Later rounds copy health,
	/// meter and ward from the previous log. The id list comes from the teams' health bars, so only
	/// entries with a bar are seeded. The status of both teams is then logged.
	/// </summary>
	private void recalculateHealth()
	{
		List<string> entityIds = GetAllIds();

		if (roundIndex == 0) {
			foreach (string id in entityIds) {
				int health = 0;
				health = (int)GetEntryMaxHp(id);

				round.SetHealth(id, health);

				round.EntryWards.Add(id, 0);
			}
		} else {
			// The current round was just appended to RoundLogs, so Count - 2 is the round before
			// it; with three logs, index 1 is read.
			RoundBattleLog previous = ServiceLocator.PvpManager.CombatLog.RoundLogs[ServiceLocator.PvpManager.CombatLog.RoundLogs.Count - 2];
			foreach (string id in entityIds) {
				int health = previous.GetHealth(id);
				round.SetHealth(id, health);

				int meter = previous.GetMeter(id);
				round.SetMeter(id, meter);

				round.EntryWards.Add(id, previous.EntryWards[id]);
			}
		}

		LogHeroes(Offense);
		LogUnits(Offense);
		LogHeroes(Defense);
		LogUnits(Defense);
	}

	/// <summary>
	/// Writes one line per hero: id, level derived from XP, health, ward, buffs and status effects.
	/// The text is built even when GenerateLog is off.
	/// </summary>
	public void LogHeroes(CombatTeam team)
	{
		Log(team.Name + " Heroes Status");
		foreach (string id in team.Heroes.Keys) {
			EntityPersistentData data = team.GetHeroData(id);
			CombatEntryComponent entry = team.Entries[id];

			List<string> statusEffects = new List<string>();
			statusEffects.Add("ID: " + entry.GetIdForLogging());
			statusEffects.Add("Level: " + ServiceLocator.GrowthCurveManager.GetCurrentHeroLevel((int)data.Stats.XP));
			statusEffects.Add("Health: " + round.GetHealth(id));
			statusEffects.Add("Ward: " + round.EntryWards[id]);
			statusEffects.Add(entry.GetBuffsForLogging());
			statusEffects.Add(entry.GetStatusEffectsForLogging());
			Log(string.Join(", ", statusEffects.ToArray()));
		}
	}

	/// <summary>
	/// Offense units show the health and ward summed over all active units of the same template.
	/// Defense units show their own values. onScreenEntries skips an entry object that has already
	/// been written.
	/// </summary>
	public void LogUnits(CombatTeam team)
	{
		Log(team.Name + " Units Status");
		List<CombatEntryComponent> onScreenEntries = new List<CombatEntryComponent>();
		foreach (string id in team.Units.Keys) {
			CombatEntryComponent entry = team.Entries[id];
			if (!onScreenEntries.Contains(entry)) {
				onScreenEntries.Add(entry);
				List<string> statusEffects = new List<string>();
				statusEffects.Add("ID: " + entry.GetIdForLogging());
				statusEffects.Add("Health: " + (team.IsOffense ? GetTotalOffenseUnitHealth(entry.EntityTemplateId) : round.GetHealth(id)));
				statusEffects.Add("Ward: " + (team.IsOffense ? GetTotalOffenseUnitWard(entry.EntityTemplateId) : round.EntryWards[id]));
				Log(string.Join(", ", statusEffects.ToArray()));
			}
		}
	}

	/// <summary>
	/// Adds a random pause between 0.01 and 0.05 seconds times mult; with mult 2, the pause falls
	/// between 0.02 and 0.1 seconds.
	/// </summary>
	public void ApplyStagger(PumpQueue pump, float mult = 1f)
	{
		if (Stagger) {
			pump.AddPause(UnityEngine.Random.Range(mult * 0.01f, mult * 0.05f));
		}
	}

	public GameObject PlayGlobalFx(string path, Vector3 pos, bool autoDestruct = true, bool invert = false)
	{
		return PlayLocalFx(ServiceLocator.GameboardUIRoot, path, pos, autoDestruct, invert);
	}

	/// <summary>
	/// Takes an instance from the pool, or loads it from disk. If the root has no ParticleSystem,
	/// its first child is used as the effect and the wrapper is destroyed after the child is
	/// reparented. The CombatAssetComponent is added only on first use, and it takes the child's
	/// local position as its offset.
	/// </summary>
	public GameObject PlayLocalFx(GameObject parent, string path, Vector3 pos, bool autoDestruct, bool invert = false)
	{
		if (path != null) {
			GameObject fx = map.AssetPool.Checkout(path);

			if (fx == null) {
				fx = ServiceLocator.ResourceCache.FetchPrefabFromDisk(path);
			}

			GameObject wrapper = null;

			if (!fx.HasComponent<ParticleSystem>()) {
				wrapper = fx;
				fx = wrapper.transform.GetChild(0).gameObject;

				if (wrapper.HasComponent<PrefabTagBehavior>()) {
					wrapper.GetComponent<PrefabTagBehavior>().ApplyCopy(fx);
				}
			}

			if (fx != null) {
				CombatAssetComponent comp = fx.GetComponent<CombatAssetComponent>();

				if (comp == null) {
					comp = fx.AddComponent<CombatAssetComponent>();
					comp.Setup();
					if (wrapper != null) {
						comp.Offset = fx.transform.localPosition;
					}
				}

				if (autoDestruct) {
					fx.AddComponent<ParticleSystemAutoDestruct>();
				}

				parent.AddChild(fx);
				comp.Refresh(pos, invert);
				
				fx.GetComponent<ParticleSystem>().Play();
				
				if (wrapper != null) UnityEngine.Object.Destroy(wrapper);
				
				return fx;
			}
		}

		return null;
	}

	/// <summary>
	/// The parent and position are passed through to PlayClip, and only non-null paths play. The
	/// method returns null in every case.
	/// </summary>
	public GameObject PlayLocalSound(GameObject parent, string path, Vector3 pos)
	{
		if (path != null) {
			ServiceLocator.SoundManager.PlayClip(path, pos);
		}

		return null;
	}

	public GameObject StopLocalSound(GameObject parent, string path, Vector3 pos)
	{
		if (path != null) {
			ServiceLocator.SoundManager.StopClip(path);
		}

		return null;
	}

	/// <summary>
	/// For creatures, the bar shows the summed health of all active offense units of that template.
	/// The bar defaults to the one registered for the id.
	/// </summary>
	public void UpdateIndividualHealth(string entityId, GameObject healthBar = null, bool isCrit = false)
	{
		CombatEntryComponent entry = GetEntry(entityId);
		int health = entry.IsCreature ? GetTotalOffenseUnitHealth(entry.EntityTemplateId) : round.GetHealth(entityId);
		int ward = entry.GetCurrentWard();
		UpdateHealth(entityId, healthBar != null ? healthBar : GetHealthBar(entityId), health, ward, isCrit);
	}

	/// <summary>
	/// Only active units count. Three active units of the template at 10, 0 and 25 health sum to
	/// 35.
	/// </summary>
	public int GetTotalOffenseUnitHealth(string entityTemplateId)
	{
		int total = 0;
		foreach(string id in Offense.ActiveUnits) {
			if (Offense.Entries[id].EntityTemplateId == entityTemplateId) {
				total += round.GetHealth(id);
			}
		}
		return total;
	}

	public int GetTotalOffenseUnitWard(string entityTemplateId)
	{
		int total = 0;
		foreach(string id in Offense.ActiveUnits) {
			if (Offense.Entries[id].EntityTemplateId == entityTemplateId) {
				total += round.EntryWards[id];
			}
		}
		return total;
	}

	public int GetTotalOffenseUnitsAlive(string entityTemplateId)
	{
		int total = 0;

		foreach (string id in Offense.ActiveUnits)
		{
			if (Offense.Entries[id].EntityTemplateId == entityTemplateId)
			{
				total++;
			}
		}
		return total;
	}

	/// <summary>
	/// Animates one bar change through its own zero-interval pump. The pump is registered in
	/// entry.Actions and removes itself when complete. The ward change is shown first, only while
	/// the ward effect is visible, then the health change; each part is skipped when it moves by
	/// less than 1.
	/// </summary>
	public void UpdateHealth(string entityId, GameObject healthBar, int newValue, int wardValue, bool isCrit)
	{
		if (AnimationsOnly) return;

		CombatEntryComponent entry = GetEntry(entityId);
		HealthBar hb = entry.HealthBar;
		GameObject go = entry.gameObject;

		PumpQueue pump = new PumpQueue();
		pump.Interval = 0f;

		entry.Actions.Add(pump);
		pump.OnCompleteCallback = delegate() {
			entry.Actions.Remove(pump);
		};

		if (hb.WardEffect.activeSelf) {
			// For example, a ward of 30 against a temporary value of 50 gives -20, shown in blue.
			// Reaching 0 hides the ward effect and restores the team color.
			float wardDiff = wardValue - hb.TempCurrentValue;

			if (Mathf.Abs(wardDiff) >= 1.0f) {
				hb.TempCurrentValue = (int)wardValue;

				pump.AddCallback(delegate() {
					hb.Show();

					string sign = wardDiff > 0f ? "+" : string.Empty;

					ShowMiniFlyupText(sign + wardDiff.ToString("N0"),
						     Color.blue,
						     healthBar,
						     Vector3.zero,
						     25f,
						     1.5f / healthBar.transform.localScale.x
					);
				});

				pump.AddPause(0.05f);

				pump.AddCallback(delegate() {

					if (wardValue == 0) {
						hb.WardEffect.SetActive(false);
						hb.SetColor(entry.Team.IsOffense ? HealthBar.OFFENSE_COLOR : HealthBar.DEFENSE_COLOR);
					} else {
						hb.SyncTempValue();
					}
				});
			}
		}

		float oldValue = hb.CurrentValue;
		// For example, going from 80 to 50 gives -30: red text, then OnHit(30). Going from 0 to 40
		// shows green "+40" and then OnRevive.
		float diff = (float)newValue - oldValue;

		if (Mathf.Abs(diff) >= 1.0f) {
			// The bar values are set immediately, so a second call made before the pump runs
			// computes its difference from the new value.
			hb.CurrentValue = newValue;
			hb.MaxValue = GetEntryMaxHp(entityId);

			// The death blow fires synchronously, while OnDeath waits until after the two queued
			// pauses.
			if (diff < 0f && newValue == 0) {
				entry.OnDeathBlow();
			}

			pump.AddCallback(delegate() {
				hb.Show();

				Color color = diff > 0f ? Color.green : Color.red;
				string sign = diff > 0f ? "+" : string.Empty;

				ShowMiniFlyupText(sign + diff.ToString("N0"),
					     color,
					     healthBar,
					     Vector3.zero,
					     25f,
					     (isCrit ? 2.5f : 1.5f) / healthBar.transform.localScale.x
				);
			});
			
			pump.AddPause(0.05f);

			pump.AddCallback(delegate() {
				hb.SyncValue();

				if (entry.IsCreature) {
					// For creatures, the label shows how many active units of the template remain
					// rather than a health number.
					hb.Label.text = GetTotalOffenseUnitsAlive(entry.EntityTemplateId).ToString();
				}
			});

			pump.AddPause(0.05f);

			pump.AddCallback(delegate() {
				if (diff < 0f) {
					if (newValue == 0) {
						entry.OnDeath();
					} else {
						entry.OnHit(Mathf.Abs(diff));
					}
				} else if (oldValue == 0f) {
					entry.OnRevive();
				}
			});
		}

		pump.Start();
	}

	/// <summary>
	/// The offset becomes the y target of the flyup tween, and the text hangs for 0.6 seconds.
	/// UpdateHealth divides scale by the parent's x scale, which cancels that scaling.
	/// </summary>
	public void ShowMiniFlyupText(string text, Color color, GameObject parent, Vector3 position, float offset = 100f, float scale = 1f, EventDelegate.Callback callback = null)
	{
		GameObject go = map.AssetPool.Checkout("MiniFlyupText");

		if (go == null) {
			go = ServiceLocator.ResourceCache.FetchPrefabFromDisk("MiniFlyupText");
		}

		parent.AddChild(go);
		go.transform.localPosition = position;
		go.transform.localScale = new Vector3(scale, scale, 0f);

		MiniFlyupTextBehavior mf = go.GetComponent<MiniFlyupTextBehavior>();
		mf.HangTime = 0.6f;
		mf.Flyup.to.y = offset;
		mf.Init(text, color, callback);
	}

	public void OnDefenseUnitsDestroyed()
	{
	}

	/// <summary>
	/// The star is shown only when the defense has a gatehouse. The sound plays regardless.
	/// </summary>
	public void OnDefenseHeroesDestroyed()
	{
		ServiceLocator.SoundManager.PlayClip("Medium-Deep-Whoosh-01");

		if (Defense.HasGateHouse) {
			CombatHUD.ShowStar("pvp_defenders_destroyed");
		}
	}

	/// <summary>
	/// Null when there is no map or the HUD has no PvpCombatHUD. Start, Pause and ShutDown call it
	/// without checking.
	/// </summary>
	public PvpCombatHUD CombatHUD
	{
		get
		{
			if (map != null && map.HUD != null && map.HUD.HasComponent<PvpCombatHUD>()) {
				return map.HUD.GetComponent<PvpCombatHUD>();
			}
		
			return null;
		}
	}

	public bool IsAllLootStolen
	{
		get
		{
			// True only when both the remaining coins and the remaining materials are zero.
			return (ServiceLocator.PvpManager.TotalDefenderCoinsRemaining == 0 && ServiceLocator.PvpManager.TotalDefenderMatsRemaining == 0);
		}
	}

	/// <summary>
	/// Each team calls this once. Only the second call builds formations and notifies the map, and
	/// later calls do nothing more.
	/// </summary>
	public void OnTeamLoaded()
	{
		loadedTeams++;

		if (loadedTeams == 2) {
			Offense.SetupFormations();
			Defense.SetupFormations();

			map.OnTeamsLoaded();
		}
	}

	/// <summary>
	/// For each offense/defense pair, hate is weighted by the Manhattan distance d between base
	/// tiles as 1 / (d / TILEDFallOffMod)^2 and stored on both sides. With d = 4 and a falloff of
	/// 2, the weight is 0.25, which is then multiplied by INITIALHateMod.
	/// </summary>
	public void InitHate()
	{
		MasterTuningComponent tuning = MasterTuningComponent.Instance;

		foreach (KeyValuePair<string, CombatEntryComponent> item1 in Offense.Entries) {
			int item1x = 0;
			int item1y = 0;
			item1.Value.GetBaseTile(out item1x, out item1y);

			foreach (KeyValuePair<string, CombatEntryComponent> item2 in Defense.Entries) {
				int item2x = 0;
				int item2y = 0;
				item2.Value.GetBaseTile(out item2x, out item2y);

				float distance = Math.Abs(item1x - item2x) + Math.Abs(item1y - item2y);
				float weight = 1.0f / (float)Math.Pow(Convert.ToDouble(distance) / tuning.TILEDFallOffMod, 2.0);

				float value = weight * (float)tuning.INITIALHateMod;

				item2.Value.HateValues[item1.Key] = weight * (float)tuning.INITIALHateMod;
				item1.Value.HateValues[item2.Key] = weight * (float)tuning.INITIALHateMod;
			}
		}
	}

	public EntityPersistentData GetHeroData(string entityId)
	{
		// Checks the player's heroes first. Any other id is read straight from the opponent's
		// heroes.
		return (GameState.Player.Heroes.ContainsKey(entityId) ? GameState.Player.Heroes[entityId] : ServiceLocator.PvpManager.OpponentPlayer.Heroes[entityId]);
	}

	/// <summary>
	/// Reads MaxHitPoints from the entry's current stats dictionary.
	/// </summary>
	public float GetEntryMaxHp(string entityId)
	{
		CombatEntryComponent entry = GetEntry(entityId);
		Dictionary<string, float> stats = entry.GetStats();

		return stats["MaxHitPoints"];
	}

	public GameObject GetHero(string entityId)
	{
		if (Offense.Heroes.ContainsKey(entityId)) {
			return Offense.Heroes[entityId];
		} else if (Defense.Heroes.ContainsKey(entityId)) {
			return Defense.Heroes[entityId];
		}

		return null;
	}

	public bool IsHero(string entityId)
	{
		if (Offense.Heroes.ContainsKey(entityId)) {
			return true;
		} else if (Defense.Heroes.ContainsKey(entityId)) {
			return true;
		}

		return false;
	}

	public bool IsUnit(string entityId)
	{
		if (Offense.Units.ContainsKey(entityId)) {
			return true;
		} else if (Defense.Units.ContainsKey(entityId)) {
			return true;
		}

		return false;
	}

	public GameObject GetUnit(string entityId)
	{
		if (Offense.Units.ContainsKey(entityId)) {
			return Offense.Units[entityId];
		} else if (Defense.Units.ContainsKey(entityId)) {
			return Defense.Units[entityId];
		}

		return null;
	}

	public bool IsOffenseUnit(string entityId)
	{
		if (Offense.Units.ContainsKey(entityId)) {
			return true;
		}

		return false;
	}

	public bool IsDefenseUnit(string entityId)
	{
		if (Defense.Units.ContainsKey(entityId)) {
			return true;
		}
		return false;
	}

	public GameObject GetHealthBar(string entityId)
	{
		if (Offense.HealthBars.ContainsKey(entityId)) {
			return Offense.HealthBars[entityId];
		} else if (Defense.HealthBars.ContainsKey(entityId)) {
			return Defense.HealthBars[entityId];
		}

		return null;
	}

	public CombatEntryComponent GetEntry(string entityId)
	{
		if (Offense.Entries.ContainsKey(entityId)) {
			return Offense.Entries[entityId];
		} else if (Defense.Entries.ContainsKey(entityId)) {
			return Defense.Entries[entityId];
		}

		return null;
	}

	public List<string> GetAllHeroIds()
	{
		List<string> heroIds = new List<string>();

		foreach (string id in Offense.Heroes.Keys) {
			heroIds.Add(id);
		}

		foreach (string id in Defense.Heroes.Keys) {
			heroIds.Add(id);
		}

		return heroIds;
	}

	public List<string> GetAllPlayerIds()
	{
		List<string> ids = new List<string>();

		foreach (string id in Offense.HealthBars.Keys) {
			ids.Add(id);
		}

		return ids;
	}

	public List<string> GetAllOpponentIds()
	{
		List<string> ids = new List<string>();

		foreach (string id in Defense.HealthBars.Keys) {
			ids.Add(id);
		}

		return ids;
	}

	/// <summary>
	/// Ids are taken from the health bar keys, offense first. recalculateHealth uses this list to
	/// seed the round.
	/// </summary>
	public List<string> GetAllIds()
	{
		List<string> allIds = new List<string>();

		foreach (string id in Offense.HealthBars.Keys) {
			allIds.Add(id);
		}

		foreach (string id in Defense.HealthBars.Keys) {
			allIds.Add(id);
		}

		return allIds;
	}

	public List<string> GetAllUnitIds()
	{
		List<string> allIds = new List<string>();

		foreach (string id in Offense.Units.Keys) {
			allIds.Add(id);
		}

		foreach (string id in Defense.Units.Keys) {
			allIds.Add(id);
		}

		return allIds;
	}

	/// <summary>
	/// Shuffles the caller's list in place. Each id maps to a hero if there is one, otherwise to a
	/// unit, otherwise to null.
	/// </summary>
	public Dictionary<string, GameObject> GetRandomizedTeam(List<string> ids)
	{
		ids.Shuffle();
		Dictionary<string, GameObject> group = new Dictionary<string, GameObject>();
		foreach (string id in ids) {
			GameObject item = GetHero(id);

			if (item == null) {
				item = GetUnit(id);
			}

			group.Add(id, item);
		}

		return group;
	}

	public Dictionary<string, GameObject> GetRandomizedHealthBars(List<string> ids)
	{
		ids.Shuffle();
		Dictionary<string, GameObject> group = new Dictionary<string, GameObject>();

		foreach (string id in ids) {
			group.Add(id, GetHealthBar(id));
		}

		return group;
	}

	/// <summary>
	/// Reads the health bar, not the round log. An id with no health bar counts as alive.
	/// </summary>
	public bool IsDead(string entityId)
	{
		if (Offense.HealthBars.ContainsKey(entityId)) {
			return Offense.HealthBars[entityId].GetComponent<HealthBar>().CurrentValue == 0f;
		} else if (Defense.HealthBars.ContainsKey(entityId)) {
			return Defense.HealthBars[entityId].GetComponent<HealthBar>().CurrentValue == 0f;
		}

		return false;
	}

	public bool IsReady(string entityId)
	{
		return Offense.IsReady(entityId) || Defense.IsReady(entityId);
	}

	/// <summary>
	/// The new pump waits 0.01 seconds before it starts and has no gap between steps.
	/// </summary>
	public void ResetActionPump()
	{
		KillActionPump();

		actionPump = new PumpQueue();
		actionPump.Interval = 0f;
		actionPump.Delay = 0.01f;
	}

	public void KillActionPump()
	{
		if (actionPump != null) {
			actionPump.Destroy();
			actionPump = null;
		}
	}

	/// <summary>
	/// Shifts each widget's depth down by the top layer depth; with a top depth of 100, a widget at
	/// 5 moves to -95.
	/// </summary>
	public void AddGameboardUI(GameObject go)
	{
		ServiceLocator.GameboardUIRoot.AddChild(go);

		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
		foreach (UIWidget w in widgets) {
			w.depth = -PvpMapScene.TOP_LAYER_DEPTH + w.depth;
		}
	}

	public void SetTimeout(float delay, TimeoutHandler callback)
	{
		ServiceLocator.CoroutineEngine.SetTimeout(delay, callback);
	}

    /// <summary>
    /// A counter that has never been set reads as 0.
    /// </summary>
    public double GetCounterValue(string name)
    {
        double value = 0;
        if (Counters.ContainsKey(name))
            value = Counters[name];

        return value;
    }

    public void SetCounterValue(string name, double counterVal)
    {
        double value = 0;
        if (Counters.ContainsKey(name))
            value = Counters[name];

        // Overwrites any existing value, and creates the counter if it is missing.
        Counters[name] = counterVal;
    }

	/// <summary>
	/// A missing counter starts at 0, so the first call with an amount of 3 leaves it at 3.
	/// </summary>
	public void IncrementCounter(string name, int amount)
	{
		if (!Counters.ContainsKey(name)) {
			Counters[name] = 0;
		}
		
		Counters[name] += amount;
	}

	public void IncrementCounter(string name)
	{
		IncrementCounter(name, 1);
	}

	/// <summary>
	/// How traits are triggered. Heroes default to Button.
	/// </summary>
	public enum TraitMode
	{
		Auto,
		Tap,
		Button,
		Queue
	}
}
