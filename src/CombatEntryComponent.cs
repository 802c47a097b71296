/*
 * Runs one battle participant and drives its actions from frame time. An Init method (hero,
 * creature or fixture) calls Setup, which resolves the template, builds base stats from its
 * StatisticsComponent and picks the attack and ability from its traits. OnLoaded then marks it
 * ready. Attack and FireAbility go through RunAction, which starts the action's activate sequence
 * and sets a countdown; Update decrements it on battle time until EndCurrentCombatAction runs the
 * pending done callback. Every entry shares a static per-team table of tile intents, which
 * OnCombatStart clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One combatant of a battle (hero, creature or fixture): its team, stats with buffs, target and
/// hate, status and visual effects, and the attacks and ability it runs through its combat
/// actions. Health, ward and meter live in the combat manager's round log.
/// </summary>
public class CombatEntryComponent : BaseComponent
{
	/// <summary>
	/// Key for this entry in the round log's health, meter and ward tables and in the HUD's ability
	/// lookups; Setup also copies it into ProjectileSenderId.
	/// </summary>
	public string EntityId;
	// Set when the entry is set up (the entry is added at run time, never wired in a prefab).
	[System.NonSerialized] public GameObject EntityTemplate;
	/// <summary>
	/// Comes from the team or the map; it is null for a fixture id missing from the map's Fixtures,
	/// and then stats come from the template alone.
	/// </summary>
	public EntityPersistentData Data;
	public CombatTeam Team;
	[System.NonSerialized] public HealthBar HealthBar;
	[System.NonSerialized] public FixtureComponent FixtureComponent;
	public GameObject BottomTarget;
	public Vector3 StartPos;
	public Vector3 EffectsPos;
	public bool IsHero;
	public bool IsCreature;
	public bool IsFixture;
	/// <summary>
	/// -1 means no row; fixtures always keep -1, and the others take the StatisticsComponent row in
	/// Setup.
	/// </summary>
	public int CombatRow = -1;
	public bool HoldsFormation;
	public IFormation Formation;

	/// <summary>
	/// Attack uses it, AbilityTarget tries it first, and FireProjectile aims at it.
	/// </summary>
	[System.NonSerialized] public CombatEntryComponent CurrentTarget;
	public string CurrentPriority;
	public int InitialTargetTileDist;
	public List<CombatEntryComponent> PriorityTargets = new List<CombatEntryComponent>();
	public bool QueueTargetRefresh;
	public Dictionary<string, float> HateValues = new Dictionary<string, float>();

	[System.NonSerialized] public CombatActionComponent CurrentCombatAction;
	[System.NonSerialized] public TraitComponent CurrentTrait;
	public bool IsAttacking;
	public float CurrentSpeed;
	public float CurrentAcceleration;
	public bool HasPendingAbility;
	/// <summary>
	/// While bullet time is on, only entries with this flag keep running Update; BulletTime and
	/// LightsOff also leave them untouched.
	/// </summary>
	public bool IsCausingBulletTime;
	public bool IsReviving;
	public bool HasDied;
	/// <summary>
	/// OnDeath sets this instead of dying while the entry is channeling, and clears it once the
	/// death goes through.
	/// </summary>
	public bool QueueDeath;
	public bool QueueBreakFormation;
	public bool IsInvincible;
	public bool CanBeInterrupted = true;
	/// <summary>
	/// RunAction adds this to the crit chance; the end of FireAbility's action resets it to 0.
	/// </summary>
	public float ComboMod;
	public bool isTopLayer;
	public bool isFiringProjectileCluster;
	public string ProjectileSenderId;

	/// <summary>
	/// Keyed by status type; the Is... properties look up Stun, Sleep, Channel, Silence and
	/// MagicImmunity by name.
	/// </summary>
	public Dictionary<string, StatusEffect> StatusEffects = new Dictionary<string, StatusEffect>();
	public Dictionary<string, GameObject> VisualEffects = new Dictionary<string, GameObject>();
	/// <summary>
	/// Keyed by stat name; RefreshStats combines these three tables with baseStats.
	/// </summary>
	public Dictionary<string, float> FlatStatsBuffs = new Dictionary<string, float>();
	public Dictionary<string, float> PercentStatsBuffs = new Dictionary<string, float>();
	public Dictionary<string, float> OverrideStatBuffs = new Dictionary<string, float>();
	public List<PumpQueue> Actions = new List<PumpQueue>();

	// Entries that walk toward each tile, so units spread over free tiles (shared by a team).
	private static Dictionary<CombatTeam, Dictionary<int, int>> tileIntents = new Dictionary<CombatTeam, Dictionary<int, int>>();
	/// <summary>
	/// Template values before buffs; Setup zero-fills a fixed key set first, so every displayed
	/// stat, both speeds and both energy mods are present.
	/// </summary>
	private Dictionary<string, float> baseStats;
	/// <summary>
	/// RefreshStats replaces this whole dictionary, so a reference taken from GetStats does not see
	/// later refreshes.
	/// </summary>
	private Dictionary<string, float> stats;
	/// <summary>
	/// Cleared at the start of each cluster; every impact of that cluster runs all of them.
	/// </summary>
	private List<TimeoutHandler> projectileCallbacks = new List<TimeoutHandler>();
	/// <summary>
	/// Chosen once in LoadActions and null when no trait offers a matching action.
	/// </summary>
	private CombatActionComponent attack;
	private TraitComponent attackTrait;
	private CombatActionComponent ability;
	private TraitComponent abilityTrait;
	/// <summary>
	/// Only OnLoaded sets this; IsReady and CanFight stay false until then.
	/// </summary>
	private bool isLoaded;
	/// <summary>
	/// InitAI adds it as a component: DefenseBuildingAIRoutine for fixtures, CombatHeroAIRoutine
	/// otherwise.
	/// </summary>
	private BaseAIRoutine routine;

	public Transform Transform { get { return this.transform; } }
	public int AttackRange { get { return this.attack.Targeting.RangeMax; } }

	public CombatTeam OpponentTeam
	{
		// Offense entries face the Defense team, and Defense entries face the Offense team.
		get { return this.Team.IsOffense ? ServiceLocator.CombatManager.Defense : ServiceLocator.CombatManager.Offense; }
	}

	private RoundBattleLog Round { get { return ServiceLocator.CombatManager.round; } }

	/// <summary>
	/// Before the first round is logged every entry counts as alive at full health.
	/// </summary>
	public bool IsAlive { get { return !this.HasDied && (this.Round == null || this.Round.GetHealth(this.EntityId) > 0); } }
	public bool IsReady { get { return this.isLoaded; } }
	/// <summary>
	/// Requires OnLoaded to have run, the entry to be alive, and no active Stun or Sleep.
	/// </summary>
	public bool CanFight { get { return this.isLoaded && this.IsAlive && !this.IsStunned && !this.IsSleeping; } }
	/// <summary>
	/// Only the team's ability hero ids count, so no other entry ever reports IsAbilityReady.
	/// </summary>
	public bool IsCommander { get { return this.Team.GetAbilityHeroIds().Contains(this.EntityId); } }
	/// <summary>
	/// True once the round meter reaches ENERGYMax; with ENERGYMax 100, a meter of 100 or more is
	/// ready.
	/// </summary>
	public bool IsAbilityReady { get { return this.IsCommander && this.ability != null && this.Round != null && this.Round.GetMeter(this.EntityId) >= MasterTuningComponent.Instance.ENERGYMax; } }
	public bool IsChanneling { get { return this.HasStatus("Channel"); } }
	public bool IsStunned { get { return this.HasStatus("Stun"); } }
	public bool IsSleeping { get { return this.HasStatus("Sleep"); } }
	public bool IsSilenced { get { return this.HasStatus("Silence"); } }
	public bool IsImmuneToMagic { get { return this.HasStatus("MagicImmunity"); } }
	/// <summary>
	/// FaceTowards only sets the sign of localScale.x, so a positive x means facing right.
	/// </summary>
	public bool IsFacingRight { get { return this.transform.localScale.x > 0; } }

	private bool HasStatus(string type)
	{
		// A status type that is present but inactive counts as absent.
		return this.StatusEffects.ContainsKey(type) && this.StatusEffects[type].IsActive;
	}

	/// <summary>
	/// The intent table is static, so it keeps the previous battle's counts until this runs.
	/// </summary>
	public static void OnCombatStart()
	{
		tileIntents.Clear();
	}

	#region Setup
	/// <summary>
	/// Takes the hero's data from the team; with a rig, onHeroLoaded waits for the rig's load
	/// callback, otherwise it runs at once.
	/// </summary>
	public void InitHero(string entityId, string entityTemplateId, CombatTeam team, HealthBar healthBar, Action onHeroLoaded)
	{
		this.IsHero = true;
		this.Setup(entityId, entityTemplateId, team, healthBar, team.GetHeroData(entityId));
		RigComponent rig = this.GetComponent<RigComponent>();
		if (rig != null)
		{
			rig.OnLoadedCallback += () => onHeroLoaded();
		}
		else
		{
			onHeroLoaded();
		}
	}

	/// <summary>
	/// Takes the template id before the entity id, the reverse of InitHero; creatures do not wait
	/// for a rig, so onHeroLoaded runs before returning.
	/// </summary>
	public void InitCreature(string entityTemplateId, string entityId, CombatTeam team, HealthBar healthBar, Action onHeroLoaded)
	{
		this.IsCreature = true;
		this.Setup(entityId, entityTemplateId, team, healthBar, team.GetCreatureData(entityId));
		onHeroLoaded();
	}

	/// <summary>
	/// Fixture data comes from the PvP opponent's map when one is set, else the player's own map;
	/// destroyed is switched on when the fixture dies.
	/// </summary>
	public void InitFixture(string entityId, string entityTemplateId, CombatTeam team, HealthBar healthBar, GameObject destroyed)
	{
		this.IsFixture = true;
		Map map = ServiceLocator.PvpManager.OpponentMap ?? GameState.Map;
		this.Setup(entityId, entityTemplateId, team, healthBar, map.Fixtures.ContainsKey(entityId) ? map.Fixtures[entityId] : null);
		this.FixtureComponent = this.EntityTemplate.GetComponent<FixtureComponent>();
		this.destroyedObject = destroyed;
	}

	private GameObject destroyedObject;

	/// <summary>
	/// All three Init paths share this: it sets identity and team, resolves the template through
	/// Util.ParseTarget, builds base stats and actions, then computes the buffed stats.
	/// </summary>
	private void Setup(string entityId, string entityTemplateId, CombatTeam team, HealthBar healthBar, EntityPersistentData data)
	{
		this.EntityId = entityId;
		this.EntityTemplateId = entityTemplateId;
		this.Team = team;
		this.HealthBar = healthBar;
		this.Data = data;
		this.BottomTarget = this.gameObject;
		this.ProjectileSenderId = entityId;
		this.EntityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(Util.ParseTarget(entityTemplateId));
		StatisticsComponent statistics = this.EntityTemplate.GetComponent<StatisticsComponent>();
		this.baseStats = new Dictionary<string, float>();
		// Zero-filling first guarantees every key exists, so the MAXHP check below and
		// RefreshStats always find their keys.
		foreach (string name in StatisticsComponent.StatsToDisplay.Concat(new[] { StatisticsComponent.STAT_ATTACK_SPEED, StatisticsComponent.STAT_MOVE_SPEED, StatisticsComponent.STAT_ENERGY_ATTACK_MOD, StatisticsComponent.STAT_ENERGY_DEFENSE_MOD }))
		{
			this.baseStats[name] = 0;
		}
		if (statistics != null)
		{
			this.HoldsFormation = statistics.HoldsFormation;
			this.CombatRow = this.IsFixture ? -1 : statistics.Row;
			// Only the "base" value of each attribute is kept; the entry's persistent stats are
			// passed along when present.
			foreach (KeyValuePair<string, Dictionary<string, float>> stat in statistics.GetAttributesForDisplay(this.baseStats.Keys.ToArray(), data != null ? data.Stats : null))
			{
				this.baseStats[stat.Key] = stat.Value["base"];
			}
			this.LoadActions(statistics, data != null ? data.Stats : null);
		}
		// Zero or negative max health is raised to 1; a template without a StatisticsComponent
		// ends with MAXHP 1 and every other base stat 0.
		if (this.baseStats[StatisticsComponent.STAT_MAXHP] <= 0)
		{
			this.baseStats[StatisticsComponent.STAT_MAXHP] = 1;
		}
		this.RefreshStats();
	}

	/// <summary>
	/// The hero's trait actions: the first ability action is its ability, the first other one is
	/// its attack.
	/// </summary>
	private void LoadActions(StatisticsComponent statistics, StatisticsData data)
	{
		// Traits are visited in GetAllTraits order and actions in sorted order, so the earliest
		// match across all traits wins; trait templates without a TraitComponent are skipped.
		foreach (string traitId in statistics.GetAllTraits())
		{
			GameObject traitTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(traitId);
			TraitComponent trait = traitTemplate != null ? traitTemplate.GetComponent<TraitComponent>() : null;
			if (trait == null)
			{
				continue;
			}
			foreach (CombatActionComponent action in trait.GetSortedCombatActions())
			{
				if (action.IsAbility && this.ability == null)
				{
					this.ability = action;
					this.abilityTrait = trait;
				}
				else if (!action.IsAbility && this.attack == null)
				{
					this.attack = action;
					this.attackTrait = trait;
				}
			}
		}
	}

	/// <summary>
	/// Until this runs, CanFight is false, so Attack and FireAbility refuse.
	/// </summary>
	public void OnLoaded()
	{
		this.isLoaded = true;
	}
	#endregion

	#region Stats
	public Dictionary<string, float> GetStats()
	{
		return this.stats;
	}

	/// <summary>
	/// Base stats plus flat buffs, scaled by percent buffs, unless an override sets the value.
	/// </summary>
	public void RefreshStats()
	{
		// Percent buffs are fractions: base 100, flat +20 and percent 0.5 give (100+20)*1.5 = 180,
		// while an override of 50 replaces that result entirely.
		this.stats = new Dictionary<string, float>();
		foreach (KeyValuePair<string, float> stat in this.baseStats)
		{
			float value = stat.Value + this.FlatStatsBuffs.GetOrDefault(stat.Key, 0);
			value *= 1f + this.PercentStatsBuffs.GetOrDefault(stat.Key, 0);
			this.stats[stat.Key] = this.OverrideStatBuffs.ContainsKey(stat.Key) ? this.OverrideStatBuffs[stat.Key] : value;
		}
		// Buff keys with no base stat get 0, not the buff value, because only baseStats keys are
		// computed above.
		foreach (string key in this.FlatStatsBuffs.Keys.Concat(this.PercentStatsBuffs.Keys).ToList())
		{
			if (!this.stats.ContainsKey(key))
			{
				this.stats[key] = 0;
			}
		}
	}

	public float GetTraitValue(TraitComponent trait)
	{
		if (trait == null)
		{
			return 0;
		}
		// Level is 1 unless the entry's Stats.Traits holds the trait's template id.
		int level = 1;
		if (this.Data != null && this.Data.Stats != null && this.Data.Stats.Traits != null && this.Data.Stats.Traits.ContainsKey(trait.GetEntityTemplateId()))
		{
			level = this.Data.Stats.Traits[trait.GetEntityTemplateId()];
		}
		return trait.GetTraitValue(level);
	}

	/// <summary>
	/// Template id of the trait that supplied the ability, or null without one.
	/// </summary>
	public string GetCombatTrait()
	{
		return this.abilityTrait != null ? this.abilityTrait.GetEntityTemplateId() : null;
	}

	/// <summary>
	/// 0 before the first round and for entries with no logged ward.
	/// </summary>
	public int GetCurrentWard()
	{
		return this.Round != null && this.Round.EntryWards.ContainsKey(this.EntityId) ? this.Round.EntryWards[this.EntityId] : 0;
	}

	/// <summary>
	/// A non-empty include list needs at least one matching tag; any exclude tag rejects the entry;
	/// null or empty lists impose nothing. With include [Flying] and exclude [Boss], a Flying Boss
	/// fails, a Flying unit passes and an untagged unit fails.
	/// </summary>
	public bool CheckTargetTags(List<string> includeTags, List<string> excludeTags)
	{
		List<string> tags = this.EntityTemplate.GetComponent<JuiceboxGameObjectComponent>().Tags ?? new List<string>();
		if (includeTags != null && includeTags.Count > 0 && !includeTags.Any(tags.Contains))
		{
			return false;
		}
		return excludeTags == null || !excludeTags.Any(tags.Contains);
	}
	#endregion

	#region Tiles
	public void GetBaseTile(out int x, out int y)
	{
		// The active scene must be a MapScene; the tile comes from the world position.
		MapScene map = ServiceLocator.SceneManager.GetActiveScene() as MapScene;
		map.GetTileFracAtPosition(this.transform.position, out x, out y);
	}

	public int GetTileDistance(CombatEntryComponent other)
	{
		int x, y, ox, oy;
		this.GetBaseTile(out x, out y);
		other.GetBaseTile(out ox, out oy);
		// Diagonal steps count as one: tiles (2,3) and (5,4) are max(3,1) = 3 apart.
		return Math.Max(Math.Abs(x - ox), Math.Abs(y - oy));
	}

	private Dictionary<int, int> Intents
	{
		get
		{
			// Created on first use for each team and shared by every entry of that team.
			if (!tileIntents.ContainsKey(this.Team))
			{
				tileIntents[this.Team] = new Dictionary<int, int>();
			}
			return tileIntents[this.Team];
		}
	}

	private static int TileKey(int x, int y)
	{
		// Packs a tile into one int, e.g. (12,7) gives 12007; keys stay distinct while y stays
		// within 0..999.
		return x * 1000 + y;
	}

	/// <summary>
	/// Team mates standing on the tile plus those walking to it.
	/// </summary>
	public int GetFriendlyTileCount(int x, int y)
	{
		// Walkers come from the intent table, which can include this entry; standing mates exclude
		// this entry and the dead.
		int count = this.Intents.GetOrDefault(TileKey(x, y), 0);
		foreach (CombatEntryComponent mate in this.Team.Entries.Values)
		{
			int mx, my;
			if (mate != this && mate.IsAlive)
			{
				mate.GetBaseTile(out mx, out my);
				if (mx == x && my == y)
				{
					count++;
				}
			}
		}
		return count;
	}

	public void IncrementTilePosition(int x, int y)
	{
		this.Intents[TileKey(x, y)] = this.Intents.GetOrDefault(TileKey(x, y), 0) + 1;
	}

	public void DecrementTilePosition(int x, int y)
	{
		// Floors at 0, so an unmatched decrement never makes a count negative.
		this.Intents[TileKey(x, y)] = Math.Max(0, this.Intents.GetOrDefault(TileKey(x, y), 0) - 1);
	}
	#endregion

	#region Actions
	/// <summary>
	/// Starts the basic attack on the current target; false while busy or without a target.
	/// </summary>
	public bool Attack(TimeoutHandler onDone)
	{
		// Refuses while an earlier action is still counting down, so attacks never overlap.
		if (this.IsAttacking || this.CurrentTarget == null || !this.CurrentTarget.IsAlive || !this.CanFight)
		{
			return false;
		}
		// A stat of 1500 gives a 1.5 second action; a missing stat becomes 1, i.e. 0.001 seconds,
		// which RunAction raises to its 0.1 second floor.
		float speed = Math.Max(1f, this.stats.GetOrDefault(StatisticsComponent.STAT_ATTACK_SPEED, 0));
		// AttackSpeed is in thousandths of a second between blows (1000 = one blow a second).
		this.RunAction(this.attack, this.attackTrait, this.CurrentTarget, speed / 1000f, onDone);
		return true;
	}

	/// <summary>
	/// False with no ability or no live target; otherwise compares tile distance with the ability's
	/// maximum range.
	/// </summary>
	public bool WillAbilityHit()
	{
		if (this.ability == null)
		{
			return false;
		}
		CombatEntryComponent target = this.AbilityTarget();
		return target != null && this.GetTileDistance(target) <= this.ability.Targeting.RangeMax;
	}

	private CombatEntryComponent AbilityTarget()
	{
		if (this.CurrentTarget != null && this.CurrentTarget.IsAlive)
		{
			return this.CurrentTarget;
		}
		// Falls back to the nearest live opponent; OrderBy is stable, so ties keep the
		// dictionary's order.
		return this.OpponentTeam.Entries.Values.Where(e => e.IsAlive).OrderBy(e => this.GetTileDistance(e)).FirstOrDefault();
	}

	/// <summary>
	/// Spends the full meter on the ability, with the combo bonus of the clicks that chained it.
	/// </summary>
	public void FireAbility()
	{
		CombatEntryComponent target = this.AbilityTarget();
		// A silenced entry can still fire an ability whose CombatAttribute is not Magic.
		if (this.ability == null || this.HasPendingAbility || target == null || !this.CanFight || this.IsSilenced && this.ability.CombatAttribute == "Magic")
		{
			return;
		}
		// Blocks another fire until the ability's done callback clears it.
		this.HasPendingAbility = true;
		// Ends any running attack first, so its done callback runs before the ability starts.
		this.EndCurrentCombatAction();
		this.Round.SetMeter(this.EntityId, 0);
		ServiceLocator.CombatManager.HandleCombatTrigger(this, "OnCombatEntryAbilityFired");
		// The ability lasts its own Duration, and its end consumes the combo bonus.
		this.RunAction(this.ability, this.abilityTrait, target, this.ability.Duration, () => {
			this.HasPendingAbility = false;
			this.ComboMod = 0;
		});
	}

	/// <summary>
	/// The activate sequence runs now; the done callback waits for Update's countdown or an earlier
	/// EndCurrentCombatAction.
	/// </summary>
	private void RunAction(CombatActionComponent action, TraitComponent trait, CombatEntryComponent target, float duration, TimeoutHandler onDone)
	{
		this.IsAttacking = true;
		this.CurrentCombatAction = action;
		this.CurrentTrait = trait;
		this.FaceTowards(target);
		CombatSequenceParams combatParams = new CombatSequenceParams();
		combatParams.Sender = this.EntityId;
		combatParams.Trait = trait;
		// The CriticalStrike stat is a percentage: stat 25 with ComboMod 0.1 gives 0.35, so rolls
		// below 0.35 are Critical.
		float crit = this.stats.GetOrDefault(StatisticsComponent.STAT_CRITICAL_STRIKE, 0) / 100f + this.ComboMod;
		combatParams.Proc = UnityEngine.Random.Range(0f, 1f) < crit ? "Critical" : "Normal";
		CombatEvent evt = action.GetCombatEventByName(CombatActionComponent.EVENT_ACTIVATE);
		if (evt != null)
		{
			evt.RunSequence(action, this, target, combatParams);
		}
		this.pendingDone = onDone;
		// The 0.1 second floor keeps the countdown positive, so Update always ends the action.
		this.actionTimeLeft = Math.Max(0.1f, duration);
	}

	private TimeoutHandler pendingDone;
	private float actionTimeLeft;

	public void EndCurrentCombatAction()
	{
		this.actionTimeLeft = 0;
		this.IsAttacking = false;
		this.CurrentCombatAction = null;
		// Cleared before the call, so a callback that starts a new action keeps its own, and a
		// second call runs nothing.
		TimeoutHandler done = this.pendingDone;
		this.pendingDone = null;
		if (done != null)
		{
			done();
		}
	}

	private void FaceTowards(CombatEntryComponent target)
	{
		// Fixtures never turn; an equal x counts as right, and only the sign of scale.x changes.
		if (this.IsFixture || target == null)
		{
			return;
		}
		Vector3 scale = this.transform.localScale;
		bool right = target.transform.position.x >= this.transform.position.x;
		scale.x = Math.Abs(scale.x) * (right ? 1 : -1);
		this.transform.localScale = scale;
	}

	/// <summary>
	/// Counts down the running action on battle time, and ticks the status effects.
	/// </summary>
	void Update()
	{
		CombatManager manager = ServiceLocator.CombatManager;
		// Frozen while combat is inactive or paused, and during bullet time unless this entry
		// caused it.
		if (manager == null || !manager.isActive || manager.isPaused || manager.isBulletTime && !this.IsCausingBulletTime)
		{
			return;
		}
		// Iterates a copy, so effects may be added or removed during the loop.
		foreach (StatusEffect effect in this.StatusEffects.Values.ToList())
		{
			effect.Update();
		}
		if (this.actionTimeLeft > 0)
		{
			// Scaled by BattleSpeed: at speed 2, a 1.5 second attack ends after 0.75 real seconds.
			this.actionTimeLeft -= Time.deltaTime * manager.BattleSpeed;
			if (this.actionTimeLeft <= 0)
			{
				this.EndCurrentCombatAction();
			}
		}
	}

	public void OnAddEnergy(int amount)
	{
		bool wasReady = this.IsAbilityReady;
		this.Round.SetMeter(this.EntityId, this.Round.GetMeter(this.EntityId) + amount);
		// Fires the trigger only when the meter crosses into ready, not on each later addition; no
		// cap is applied here.
		if (!wasReady && this.IsAbilityReady)
		{
			ServiceLocator.CombatManager.HandleCombatTrigger(this, "OnCombatEntryAbilityReady");
		}
	}

	public void OnDealtDamage(CombatActionComponent actionComp, CombatEventAction action, CombatEntryComponent targetEntry)
	{
		foreach (StatusEffect effect in this.StatusEffects.Values.ToList())
		{
			effect.OnDamage(actionComp, action, targetEntry);
		}
	}

	/// <summary>
	/// Spawns under the gameboard UI root, at the rig slot or parentObject's position, aimed at the
	/// current target or parentObject; a zero projPos means no offset, any other value becomes an
	/// offset from the target.
	/// </summary>
	public Projectile FireProjectile(GameObject parentObject, string path, string slot, Vector3 projPos, float speed, bool canRotate, float arc)
	{
		GameObject go = ServiceLocator.ResourceCache.FetchPrefabFromDisk(path);
		ServiceLocator.GameboardUIRoot.AddChild(go);
		go.transform.position = string.IsNullOrEmpty(slot) ? parentObject.transform.position : this.GetSlotWorldPosition(slot);
		Projectile projectile = go.GetComponent<Projectile>() ?? go.AddComponent<Projectile>();
		GameObject target = this.CurrentTarget != null ? this.CurrentTarget.gameObject : parentObject;
		projectile.Init(target, speed, projPos == Vector3.zero ? Vector3.zero : projPos - target.transform.position, canRotate, arc);
		return projectile;
	}

	/// <summary>
	/// One projectile at each live opponent up to count; the callbacks added for this activation
	/// run on every impact.
	/// </summary>
	public void FireProjectileCluster(int count, GameObject parentObject, string path, string impactPath, string slot, bool canRotate, float arc)
	{
		this.isFiringProjectileCluster = true;
		this.projectileCallbacks.Clear();
		// A count below 1 still takes one live opponent.
		List<CombatEntryComponent> targets = this.OpponentTeam.Entries.Values.Where(e => e.IsAlive).Take(Math.Max(1, count)).ToList();
		// Counts outstanding impacts; the last one clears the firing flag.
		int left = targets.Count;
		foreach (CombatEntryComponent target in targets)
		{
			// CurrentTarget is swapped only for FireProjectile's aiming, then restored.
			CombatEntryComponent saved = this.CurrentTarget;
			this.CurrentTarget = target;
			Projectile projectile = this.FireProjectile(parentObject, path, slot, target.EffectsPos, Projectile.DEFAULT_VELOCITY, canRotate, arc);
			this.CurrentTarget = saved;
			projectile.OnImpactCallback += () => {
				if (!string.IsNullOrEmpty(impactPath))
				{
					ServiceLocator.CombatManager.PlayGlobalFx(impactPath, projectile.transform.position);
				}
				// The list is read at impact time, so callbacks added after firing also run;
				// iterating a copy lets callbacks add more.
				foreach (TimeoutHandler callback in this.projectileCallbacks.ToList())
				{
					callback();
				}
				if (--left == 0)
				{
					this.isFiringProjectileCluster = false;
				}
			};
		}
	}

	public void AddProjectileCallback(TimeoutHandler callback)
	{
		this.projectileCallbacks.Add(callback);
	}

	public Vector3 GetSlotWorldPosition(string slot)
	{
		RigComponent rig = this.GetComponent<RigComponent>();
		return rig != null ? rig.GetSlotWorldPosition(slot) : this.transform.position;
	}
	#endregion

	#region Status and visual effects
	public void AddStatusEffect(string statusType, StatusEffectLog log)
	{
		if (!this.StatusEffects.ContainsKey(statusType))
		{
			this.StatusEffects[statusType] = new StatusEffect(statusType, this);
		}
		// Creates zeroed flat and percent slots for the log's target attribute; a null attribute
		// uses the empty key.
		if (!this.FlatStatsBuffs.ContainsKey(log.Resolution.TargetAttribute ?? string.Empty))
		{
			this.FlatStatsBuffs[log.Resolution.TargetAttribute ?? string.Empty] = 0;
			this.PercentStatsBuffs[log.Resolution.TargetAttribute ?? string.Empty] = 0;
		}
		this.StatusEffects[statusType].AddLog(log);
		this.OnStatusChange();
	}

	public void RemoveStatusEffect(string statusType)
	{
		if (this.StatusEffects.ContainsKey(statusType))
		{
			StatusEffect effect = this.StatusEffects[statusType];
			// Removed from the table before Destroy, so the effect's teardown no longer sees
			// itself listed.
			this.StatusEffects.Remove(statusType);
			effect.Destroy();
			this.OnStatusChange();
		}
	}

	public void ClearStatusEffects()
	{
		foreach (string type in this.StatusEffects.Keys.ToList())
		{
			this.RemoveStatusEffect(type);
		}
	}

	private void OnStatusChange()
	{
		PvpCombatHUD hud = ServiceLocator.CombatManager.CombatHUD;
		if (hud != null && hud.ActiveAbilities != null && hud.ActiveAbilities.ContainsKey(this.EntityId))
		{
			hud.ActiveAbilities[this.EntityId].OnStatusChange();
		}
	}

	public void AddVisualEffect(string effectKey, GameObject effectObject)
	{
		// Destroys any object already under the key at once, so one key holds one effect.
		this.RemoveVisualEffect(effectKey, false);
		this.VisualEffects[effectKey] = effectObject;
	}

	/// <summary>
	/// Stops the effect's particles and lets it fade, or destroys it at once.
	/// </summary>
	public void RemoveVisualEffect(string effectKey, bool fade = true)
	{
		// Unknown or null keys are ignored; an already destroyed object is just dropped from the
		// table.
		if (effectKey == null || !this.VisualEffects.ContainsKey(effectKey))
		{
			return;
		}
		GameObject effect = this.VisualEffects[effectKey];
		this.VisualEffects.Remove(effectKey);
		if (effect == null)
		{
			return;
		}
		if (fade)
		{
			foreach (ParticleSystem particles in effect.GetComponentsInChildren<ParticleSystem>(true))
			{
				particles.Stop();
			}
			// Leaves one second for the stopped particles to fade.
			Destroy(effect, 1f);
		}
		else
		{
			Destroy(effect);
		}
	}

	public void ClearVisualEffects()
	{
		foreach (string key in this.VisualEffects.Keys.ToList())
		{
			this.RemoveVisualEffect(key, false);
		}
	}
	#endregion

	#region AI and phases
	public void InitAI()
	{
		// Removing the old routine first means repeated calls leave exactly one.
		this.KillAI();
		this.routine = this.IsFixture ? (BaseAIRoutine)this.gameObject.AddComponent<DefenseBuildingAIRoutine>() : this.gameObject.AddComponent<CombatHeroAIRoutine>();
		this.routine.Init();
	}

	public void KillAI()
	{
		if (this.routine != null)
		{
			this.routine.Cleanup();
			this.routine = null;
		}
		// Also ends any running action, which runs its done callback.
		this.EndCurrentCombatAction();
	}

	public void PauseAI()
	{
		if (this.routine != null)
		{
			this.routine.Pause();
		}
	}

	public void ResumeAI()
	{
		// Stunned or sleeping entries stay paused by this call.
		if (this.routine != null && !this.IsStunned && !this.IsSleeping)
		{
			this.routine.Resume();
		}
	}

	public void Pause(bool pauseAnimations)
	{
		this.PauseAI();
		// The AI always pauses; animations pause only when asked.
		this.ForRig(rig => { if (pauseAnimations) rig.PauseAnimation(); });
	}

	public void BulletTime()
	{
		// The entry causing bullet time keeps its AI and normal animation.
		if (!this.IsCausingBulletTime)
		{
			this.PauseAI();
			this.ForRig(rig => rig.BulletTime());
		}
	}

	public void Resume()
	{
		this.ResumeAI();
		this.ForRig(rig => rig.ResumeAnimation());
	}

	private void ForRig(Action<RigComponent> action)
	{
		RigComponent rig = this.GetComponent<RigComponent>();
		// Skips entries without a rig and dead ones, so a dead entry's visuals stay as PlayDeath
		// left them.
		if (rig != null && this.IsAlive)
		{
			action(rig);
		}
	}

	public void LightsOff()
	{
		if (!this.IsCausingBulletTime)
		{
			this.ForRig(rig => rig.SetColor(Color.gray));
		}
	}

	public void LightsOn()
	{
		this.ForRig(rig => rig.SetColor(Color.white));
	}

	public void PlayIdle()
	{
		this.ForRig(rig => rig.PlayAnimation(RigComponent.PVP_IDLE, true));
	}

	public void PlayVictory()
	{
		this.ForRig(rig => rig.PlayVictoryAnimation());
	}

	public void PlayDeath()
	{
		// Calls the rig directly, because ForRig skips the entry once HasDied is set.
		RigComponent rig = this.GetComponent<RigComponent>();
		if (rig != null)
		{
			rig.PlayDeathAnimation();
		}
	}

	public void StopLocalSounds()
	{
		CharacterAudioComponent audio = this.EntityTemplate.GetComponent<CharacterAudioComponent>();
		if (audio != null && !string.IsNullOrEmpty(audio.Tap))
		{
			ServiceLocator.SoundManager.StopClip(audio.Tap);
		}
	}

	public void ResetDepth()
	{
		Vector3 pos = this.transform.position;
		// Weights y 100 times more than x: at x 0 and y 0, z = -10 + -1000 = -1010, and a higher y
		// gives a less negative z.
		pos.z = (10000f - pos.x) / -1000f + (10000f - pos.y) / -10f;
		this.transform.position = pos;
	}

	public void UpdateHealthBar()
	{
		if (this.HealthBar == null)
		{
			return;
		}
		this.HealthBar.transform.position = this.transform.position + this.HealthBar.Offset;
		PvpCombatHUD hud = ServiceLocator.CombatManager.CombatHUD;
		if (this.Round != null && hud != null && hud.ActiveAbilities != null && hud.ActiveAbilities.ContainsKey(this.EntityId))
		{
			// The meter is sent as a fraction, e.g. 50 of ENERGYMax 100 gives 0.5.
			hud.ActiveAbilities[this.EntityId].UpdateAbility(this.Round.GetHealth(this.EntityId), this.Round.GetMeter(this.EntityId) / (float)MasterTuningComponent.Instance.ENERGYMax);
		}
	}
	#endregion

	#region Health events
	public void OnHit(float damage)
	{
		// The hit reaction plays only outside an action, so it never cuts an attack short.
		if (!this.IsAttacking)
		{
			this.ForRig(rig => rig.PlayHitAnimation());
		}
	}

	public void OnDodge()
	{
		ServiceLocator.CombatManager.ShowMiniFlyupText(JB.Loc("combat_dodge"), Color.white, this.HealthBar.gameObject, Vector3.zero, 25f);
	}

	public void OnApplyWard()
	{
		this.HealthBar.WardEffect.SetActive(true);
		this.HealthBar.SetColor(HealthBar.WARD_COLOR);
	}

	/// <summary>
	/// Stops the AI and statuses and fires the death trigger; OnDeath does the death itself.
	/// </summary>
	public void OnDeathBlow()
	{
		this.KillAI();
		this.ClearStatusEffects();
		ServiceLocator.CombatManager.HandleCombatTrigger(this, "OnCombatEntryDeath");
	}

	/// <summary>
	/// An entry channeling its ability dies when the channel ends; the battle ends when a side
	/// is defeated.
	/// </summary>
	public void OnDeath()
	{
		// A channeling entry only queues its death; HasDied stays false until OnDeath runs again.
		if (this.IsChanneling)
		{
			this.QueueDeath = true;
			return;
		}
		// Repeat calls after death do nothing.
		if (this.HasDied)
		{
			return;
		}
		this.HasDied = true;
		this.QueueDeath = false;
		this.KillAI();
		this.ClearVisualEffects();
		this.PlayDeath();
		if (this.IsFixture && this.destroyedObject != null)
		{
			this.destroyedObject.SetActive(true);
		}
		if (this.HealthBar != null)
		{
			this.HealthBar.gameObject.SetActive(false);
		}
		if (this.Formation is RowFormation)
		{
			((RowFormation)this.Formation).RemoveMember(this);
		}
		CombatManager manager = ServiceLocator.CombatManager;
		// Achievement progress counts each defending non-fixture death.
		if (!this.Team.IsOffense && !this.IsFixture)
		{
			ServiceLocator.AchievementManager.UpdateAchievementProgress(AchievementManager.ENEMIES_DEFEATED, 1, 0);
		}
		// The manager hears once the last defending hero dies.
		if (!this.Team.IsOffense && this.IsHero && this.Team.ActiveHeroes.Count == 0)
		{
			manager.OnDefenseHeroesDestroyed();
		}
		// The end conditions are checked after every death.
		if (manager.CombatEndConditions)
		{
			manager.OnCombatEnd();
		}
	}

	public void OnRevive()
	{
		// HasDied is cleared first because ForRig skips dead entries; the AI restarts only while
		// combat is active.
		this.HasDied = false;
		this.IsReviving = false;
		if (this.HealthBar != null)
		{
			this.HealthBar.gameObject.SetActive(true);
		}
		this.ForRig(rig => rig.PlayReviveAnimation());
		if (ServiceLocator.CombatManager.isActive)
		{
			this.InitAI();
		}
	}
	#endregion

	#region Logging
	public string GetIdForLogging()
	{
		return this.EntityTemplateId + "(" + this.EntityId + ")";
	}

	public string GetBuffsForLogging()
	{
		// Zero buffs are left out: flat {Attack: 20} and percent {Attack: 0.5} give "Buffs:
		// Attack+20 Attack*0.5".
		return "Buffs: " + string.Join(" ", this.FlatStatsBuffs.Where(b => b.Value != 0).Select(b => b.Key + "+" + b.Value).Concat(this.PercentStatsBuffs.Where(b => b.Value != 0).Select(b => b.Key + "*" + b.Value)).ToArray());
	}

	public string GetStatusEffectsForLogging()
	{
		// Lists only active status types.
		return "Status: " + string.Join(" ", this.StatusEffects.Where(s => s.Value.IsActive).Select(s => s.Key).ToArray());
	}
	#endregion
}
