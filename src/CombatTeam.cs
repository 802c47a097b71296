using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Utility specifically used by CombatManager, handles most functionality concerned reacting to RoundLogData
/// Also manages entities, setting target and cast locations in gameboard
/// </summary>
public class CombatTeam
{

    public const string TEAM_OFFENSE = "Offense";
    public const string TEAM_DEFENSE = "Defense";

    public bool IsOffense = false;
    public string Type; // match type value as defined by CombatManager

    public Dictionary<string, GameObject> All;
    public Dictionary<string, GameObject> Heroes;
    public Dictionary<string, GameObject> Units; // creatures, turrets, etc
    public Dictionary<string, GameObject> HealthBars;
    public Dictionary<string, CombatEntryComponent> Entries;
    public List<string> ActiveHeroes;
    public List<string> ActiveUnits;
    public List<string> CreatureTypes;
    public List<CombatEntryComponent> AbilitiesFiring;
    public List<IFormation> Formations;

    public int Power;
    public float PillageMod;

    protected List<string> commanderHeroes; // loaded during preparation phase, maps to heroes
    protected List<string> usedHeroes; // loaded during preparation phase, maps to heroes
    protected List<string> traitQueue;

    protected GameObject teamWard = null;
    protected GameObject teamWardHealthBar = null;
    protected int loadedHeroes = 0;
    protected PumpQueue actionPump; // queue to normalize rig time across teams
    private CombatEntryComponent m_Gatehouse = null;            // computed dynamically - see Gatehouse getter
    protected bool m_HasScannedForGatehouse;                    // flag to avoid scanning more than once per match


    /// <summary>
    /// Constructor
    /// </summary>
    public CombatTeam(bool isOffense)
    {
        IsOffense = isOffense;
        Type = IsOffense ? "AttackPvP" : "DefendPvP";

        All = new Dictionary<string, GameObject>();
        Heroes = new Dictionary<string, GameObject>();
        Units = new Dictionary<string, GameObject>();
        HealthBars = new Dictionary<string, GameObject>();
        Entries = new Dictionary<string, CombatEntryComponent>();
        ActiveHeroes = new List<string>();
        ActiveUnits = new List<string>();
        CreatureTypes = new List<string>();
        AbilitiesFiring = new List<CombatEntryComponent>();
        Formations = new List<IFormation>();

        commanderHeroes = new List<string>();
        usedHeroes = new List<string>();
        traitQueue = new List<string>();

        PillageMod = 1;
    }

    public string Name
    {
        get { return IsOffense ? TEAM_OFFENSE : TEAM_DEFENSE; }
    }

    public bool IsAbilityFiring
    {
        get
        {
            foreach (string entityId in commanderHeroes)
            {
                if (Entries[entityId].HasPendingAbility)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public bool IsDefeated
    {
        // A defense team with a gatehouse is defeated only when the gate falls, however many
        // heroes remain. Without a gatehouse, a team is defeated when no heroes or units are
        // active.
        get { return (GateDestroyed || (!HasGateHouse && ActiveHeroes.Count == 0 && ActiveUnits.Count == 0)); }
    }

    /// <summary>
    /// Only for defense team, if there is a gatehouse and it has been destoyed, then the team is defeated
    /// </summary>
    public bool GateDestroyed
    {
        get
        {
            if(IsOffense)
            {
                return false;
            }

            CombatEntryComponent gatehouse = Gatehouse;
            if((gatehouse != null) && (gatehouse.IsAlive == false))
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Returns true if this team HAS a gatehouse, false if they don't (i.e. attack team, or no gatehouse in current defense)
    /// </summary>
    public bool HasGateHouse
    {
        get { return Gatehouse != null; }
    }

    /// <summary>
    /// Return the gatehouse entry - only defense team has a gatehouse.  Uses the JuiceboxGameObjectComponent in the "Inherits" field,
    /// to reveal the entry's template.  This works because the defense teams are easlily identified (only one combatant), and the 
    /// gatehouse template is custom/designed for the gatehouse purpose.  It wouldn't work for a general case as another combatant 
    /// might one day inherit from the gatehouse.
    /// </summary>
    public CombatEntryComponent Gatehouse
    {
        get 
        {
            if(IsOffense)
            {
                return null;
            }
            
            // The scan result is cached even when nothing is found. Entries added after the first
            // read are never checked.
            if(m_HasScannedForGatehouse == false)           // performs only once per battle - once we find a gatehouse, we cache it in m_Gatehouse (even if null - i.e. not found)
            {
                m_HasScannedForGatehouse = true;
                foreach(KeyValuePair<string, CombatEntryComponent> pair in Entries)
                {
                    JuiceboxGameObjectComponent goComponent = pair.Value.EntityTemplate.GetComponent<JuiceboxGameObjectComponent>();
                    // When several entries match, the last one found wins. Every entry's template
                    // must carry a JuiceboxGameObjectComponent.
                    if(goComponent.Inherits == "e_building_gatehouse_base")
                    {
                        m_Gatehouse = pair.Value;
                    }
                }
            }
            
            return m_Gatehouse;
        }
    }
    

    /// <summary>
    /// Clears any active resources
    /// </summary>
    public void Clear()
    {
        GameObject.Destroy(teamWard);
        // The bars of the heroes and units still standing go with the battle.
        foreach (GameObject healthBar in HealthBars.Values) GameObject.Destroy(healthBar);
    }


    #region Entry Management
    /// <summary>
    /// Adds a hero entry
    /// </summary>
    public void AddHero(string entityId, string entityTemplateId, GameObject go, bool isLeader, bool loadImmediate)
    {
        // exit early if already added
        if (All.ContainsKey(entityId) == true) return;

        // add to master list, and add to "heroes" sub-list (redundant at this point, but there just in case)
        All.Add(entityId, go);
        Heroes.Add(entityId, go);

        // add leaders (max 5)
        if (isLeader == true && commanderHeroes.Count < 5)
        {
            if ((IsOffense == true && ServiceLocator.CombatManager.AllowOffenseAbilities == true) ||
                (IsOffense == false && ServiceLocator.CombatManager.AllowDefenseAbilities == true))
            {
                commanderHeroes.Add(entityId);
            }
        }

        // Add health-bar
        GameObject healthBarGO = AddHealthBar(go, true);

        // Initialize Combat entry
        go.AddComponent<CombatEntryComponent>().InitHero(entityId, entityTemplateId, this, healthBarGO.GetComponent<HealthBar>(), OnHeroLoaded);
        Entries.Add(entityId, go.GetComponent<CombatEntryComponent>());

        // sort leaders by combat row, front to back
        if (commanderHeroes.Contains(entityId) == true)
        {
            List<string> sortedLeaders = new List<string>();
            // Rebuilds the list ordered by rows 0 to 3. A leader whose CombatRow is outside that
            // range drops out of commanderHeroes.
            for (int i = 0; i < 4; i++)
            {
                foreach (string leader in commanderHeroes)
                {
                    if (Entries[leader].CombatRow == i) sortedLeaders.Add(leader);
                }
            }
            commanderHeroes = sortedLeaders;
        }

        // setup health bar
        healthBarGO.transform.localScale = new Vector3(0.3f, 0.3f, 1);
        healthBarGO.GetComponent<HealthBar>().Init(ServiceLocator.CombatManager.GetEntryMaxHp(entityId));
        healthBarGO.GetComponent<HealthBar>().LabelRoot.SetActive(false);
        healthBarGO.GetComponent<HealthBar>().WardRoot.SetActive(false);
        healthBarGO.GetComponent<HealthBar>().Offset = new Vector3(0, 75f, PvpMapScene.TOP_LAYER_DEPTH); // not tryinng to align with the screen, just push it on top of everything
        go.GetComponent<CombatEntryComponent>().UpdateHealthBar();

        HealthBars.Add(entityId, healthBarGO);

        // add to in-battle heroes list
        ActiveHeroes.Add(entityId);
        if (IsOffense == true) ServiceLocator.CombatManager.IncrementCounter("OffenseHeroesTotal");
        else ServiceLocator.CombatManager.IncrementCounter("DefenseHeroesTotal");

        // load rig (some will wait for all other's to load)
        if (loadImmediate == true)
        {
            // Both branches behave the same way.
            if (IsOffense == false)
            {
                go.GetComponent<RigComponent>().AwaitLoad( () => { go.GetComponent<CombatEntryComponent>().OnLoaded(); } );
            }
            else
            {
                go.GetComponent<RigComponent>().AwaitLoad( () => { go.GetComponent<CombatEntryComponent>().OnLoaded(); } );
            }
        }
    }

    /// <summary>
    /// Loads all heroes, called when present, to ensure both the offense and defense team is ready
    /// </summary>
    public void LoadAllHeroes()
    {
        foreach (GameObject go in Heroes.Values)
        {
            go.GetComponent<RigComponent>().AwaitLoad(delegate() { go.GetComponent<CombatEntryComponent>().OnLoaded(); });
        }

        // offense also needs to load creatures
        if (IsOffense == true)
        {
            foreach (GameObject go in Units.Values)
            {
                go.GetComponent<RigComponent>().AwaitLoad(delegate() { go.GetComponent<CombatEntryComponent>().OnLoaded(); });
            }
        }
    }

    /// <summary>
    /// Handles chaining loading, to avoid startup freezes
    /// </summary>
    protected void OnHeroLoaded()
    {
        // CombatManager is notified once, when the count exactly equals heroes plus, for offense,
        // units. Extra callbacks beyond that never notify again.
        loadedHeroes++;
        int total = Heroes.Count;
        if (IsOffense == true)
        {
            total += Units.Count;
        }
        if( loadedHeroes == total )
        {
            ServiceLocator.CombatManager.OnTeamLoaded();
        }
    }


    /// <summary>
    /// Called at the beginning of a match, sorts heroes into rows, and builds a list of rows
    /// </summary>
    public void SetupFormations()
    {
        RowFormation[] rows = new RowFormation[4];

        // add memebers to proper row
        foreach (KeyValuePair<string, CombatEntryComponent> pair in Entries)
        {
            if (pair.Value.CombatRow == -1 || pair.Value.HoldsFormation == false)
            {
                continue;
            }

            // CombatRow must be 0 to 3, or the array index throws.
            if (rows[pair.Value.CombatRow] == null)
            {
                rows[pair.Value.CombatRow] = new RowFormation();
                rows[pair.Value.CombatRow].Team = this;
                rows[pair.Value.CombatRow].Row = pair.Value.CombatRow;
            }

            rows[pair.Value.CombatRow].AddMember(pair.Value);
        }

        // add populated rows to list in reverse order
        for (int i = rows.Count() - 1; i >= 0; i--)
        {
            if (rows[i] != null && rows[i].GetMembers().Count > 0)
            {
                AddFormation(rows[i]);
            }
        }
    }

    /// <summary>
    /// Adds a formation to the list, sets adjacency
    /// </summary>
    public void AddFormation(IFormation formation)
    {
        if (Formations.Count > 0)
        {
            RowFormation lastRow = Formations[Formations.Count - 1] as RowFormation;
            // Assumes every formation is a RowFormation. Any other IFormation makes lastRow null.
            lastRow.AdjacentRow = formation as RowFormation;
        }
        Formations.Add(formation);
    }

    /// <summary>
    /// Updates formations, intened to clean up and update as these could dynamically change based on a defined set of rows
    /// </summary>
    public void UpdateFormations()
    {
        // update adjacency and boundaries (reversed order)
        for (int i = Formations.Count - 1; i >= 0; i--)
        {
            RowFormation row = Formations[i] as RowFormation;
            if (row.AdjacentRow != null)
            {
                if (row.AdjacentRow.GetMembers().Count == 0)
                {
                    // Skips an emptied neighbour by one step only. Two empty rows in a row need
                    // another update to be skipped.
                    row.AdjacentRow = row.AdjacentRow.AdjacentRow;
                }
            }
            row.UpdateBoundaries();
        }

        // cleanup empty rows
        for (int i = Formations.Count - 1; i >= 0; i--)
        {
            // Rows are removed after adjacency is updated, so the links were already moved past
            // them.
            if (Formations[i].GetMembers().Count == 0)
            {
                Formations.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Removed a hero from target list
    /// </summary>
    public void RemoveHero(string entityId)
    {
        // Only hero-related collections are cleared. The entry stays in All.
        GameObject.Destroy(HealthBars[entityId]);
        Heroes.Remove(entityId);
        HealthBars.Remove(entityId);
        ActiveHeroes.Remove(entityId);
        commanderHeroes.Remove(entityId);
        Entries.Remove(entityId);
    }

    /// <summary>
    /// Adds a creature. Count is the number to spawn (assumed 1 if creature does not merge)
    /// </summary>
    public void AddCreature(string entityTemplateId, int amount, GameObject go)
    {
        CreatureTypes.Add(entityTemplateId);

        // Add health-bar
        GameObject healthBarGO = AddHealthBar(go, true);

        // locate a valid entityId
        string entityId = null;
        // With several entries sharing the template, the last match is used. If none matches,
        // entityId stays null and the dictionary writes below throw.
        foreach (KeyValuePair<string, EntityPersistentData> pair in ServiceLocator.PvpManager.AttackUnitData)
        {
            if (pair.Value.EntityTemplateId == entityTemplateId)
            {
                entityId = pair.Key;
            }
        }

        // Initialize Combat entry
        go.AddComponent<CombatEntryComponent>().InitCreature(entityTemplateId, entityId, this, healthBarGO.GetComponent<HealthBar>(), OnHeroLoaded);

        // setup health bar
        healthBarGO.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        healthBarGO.GetComponent<HealthBar>().WardRoot.SetActive(false);
        healthBarGO.GetComponent<HealthBar>().LabelRoot.SetActive(false);

        // position above the models head
        Vector3 pos = new Vector3(0, 0, PvpMapScene.TOP_LAYER_DEPTH);
        AssetComponent asset = go.GetComponent<CombatEntryComponent>().EntityTemplate.GetComponent<AssetComponent>();
        if (asset != null)
        {
            FixtureBone bone = asset.GetFixtureBone("HealthBar");
            if (bone != null)
            {
                pos += bone.Offset;
            }
        }
        healthBarGO.GetComponent<HealthBar>().Offset = pos;

        go.GetComponent<CombatEntryComponent>().UpdateHealthBar();
        go.GetComponent<RigComponent>().OnLoadedCallback += delegate { go.GetComponent<CombatEntryComponent>().OnLoaded(); };

        // store hash
        All[entityId] = go;
        Units[entityId] = go;
        HealthBars[entityId] = healthBarGO;

        // add to in-battle creature list
        ActiveUnits.Add(entityId);
        Entries[entityId] = go.GetComponent<CombatEntryComponent>();

        // init values
        int maxHp = (int)ServiceLocator.CombatManager.GetEntryMaxHp(entityId);
        // Before the start, the round state is seeded elsewhere. After the start, the spawn needs
        // health, ward and energy entries of its own. EntryWards.Add throws if the id already has
        // a ward.
        if (ServiceLocator.CombatManager.isStarted == true)
        {
            ServiceLocator.CombatManager.round.SetHealth(entityId, maxHp);
            ServiceLocator.CombatManager.round.EntryWards.Add(entityId, 0);
            ServiceLocator.CombatManager.round.SetMeter(entityId, 0);
        }

        healthBarGO.GetComponent<HealthBar>().Init(maxHp);
    }

    /// <summary>
    /// Adds a fixture
    /// </summary>
    public void AddFixture(string entityId, string entityTemplateId, GameObject go, GameObject destroyed = null)
    {
        All.Add(entityId, go);
        Units.Add(entityId, go);

        // Add health-bar
        GameObject healthBarGO = AddHealthBar(go, false);

        // Initialize Combat entry
        go.AddComponent<CombatEntryComponent>().InitFixture(entityId, entityTemplateId, this, healthBarGO.GetComponent<HealthBar>(), destroyed);
        Entries.Add(entityId, go.GetComponent<CombatEntryComponent>());

        // setup health bar
        healthBarGO.transform.localScale = new Vector3(0.4f, 0.4f, 1);
        healthBarGO.GetComponent<HealthBar>().Init(ServiceLocator.CombatManager.GetEntryMaxHp(entityId));
        healthBarGO.GetComponent<HealthBar>().LabelRoot.SetActive(false);
        healthBarGO.GetComponent<HealthBar>().WardRoot.SetActive(false);
        Vector3 pos = new Vector3(0, 75f, PvpMapScene.TOP_LAYER_DEPTH);
        AssetComponent asset = go.GetComponent<CombatEntryComponent>().EntityTemplate.GetComponent<AssetComponent>();
        if (asset != null)
        {
            FixtureBone bone = asset.GetFixtureBone("HealthBar");
            if (bone != null)
            {
                // Only x and y come from the bone, so the top-layer depth in z is kept.
                pos.x = bone.Offset.x;
                pos.y = bone.Offset.y;
            }

            FixtureBone bone_fx = asset.GetFixtureBone("Effects");
            if (bone_fx != null)
            {
                go.GetComponent<CombatEntryComponent>().EffectsPos.x = bone_fx.Offset.x;
                go.GetComponent<CombatEntryComponent>().EffectsPos.y = bone_fx.Offset.y;

            }
        }
        healthBarGO.GetComponent<HealthBar>().Offset = pos; // not tryinng to align with the screen, just push it on top of everything
        go.GetComponent<CombatEntryComponent>().UpdateHealthBar();
        go.GetComponent<CombatEntryComponent>().OnLoaded();

        HealthBars.Add(entityId, healthBarGO);

        // add to in-battle units list
        ActiveUnits.Add(entityId);

    }

    /// <summary>
    /// Add health bar, use for both heros and creatures
    /// </summary>
    public GameObject AddHealthBar(GameObject gameObject, bool isOffense)
    {
        GameObject hpBar = ServiceLocator.ResourceCache.FetchPrefabFromDisk("HealthBar");
        AddGameboardUI(hpBar);
        hpBar.GetComponent<HealthBar>().SetColor(IsOffense ? HealthBar.OFFENSE_COLOR : HealthBar.DEFENSE_COLOR);
        hpBar.SetActive(ServiceLocator.CombatManager.isStarted);
        return hpBar;
    }
    #endregion

    #region Gameplay
    /// <summary>
    /// Initializes AI
    /// </summary>
    public void InitAI()
    {
        foreach (CombatEntryComponent entry in Entries.Values)
        {
            entry.InitAI();
        }
    }

    /// <summary>
    /// Called at the end of combat
    /// </summary>
    public void KillAI()
    {
        foreach (CombatEntryComponent entry in Entries.Values)
        {
            entry.KillAI();
        }
    }

    /// <summary>
    /// Kill AI and all entities
    /// </summary>
    public void ShutDown()
    {
        KillAI();
        foreach (CombatEntryComponent entry in Entries.Values)
        {
            iTween.StopByName(entry.EntityId);
            entry.StopLocalSounds();
            entry.ClearVisualEffects();
            entry.ClearStatusEffects();
            entry.PlayIdle();
        }
    }
    
    /// <summary>
    /// Play end animations for all entities
    /// </summary>
    public void PlayEndAnimations()
    {
        if (actionPump != null) actionPump.Destroy();
        // Any previous end-animation queue is destroyed so that two sequences never run at once.
        actionPump = new PumpQueue();
        actionPump.Interval = 0;

        foreach (CombatEntryComponent entry in Entries.Values)
        {
            actionPump.AddCallback(CreateDelegateForEndAnimation(entry), null);
            // A defeated defense plays its deaths at a steady 0.2 s pace. Other cases get a random
            // 0.05 to 0.1 s stagger.
            if (IsOffense == false && IsDefeated == true) actionPump.AddPause(0.2f);
            else actionPump.AddPause(UnityEngine.Random.Range(0.05f, 0.1f));
        }

        actionPump.Start();
    }

    /// <summary>
    /// cretes delegate
    /// </summary>
    public TimeoutHandler CreateDelegateForEndAnimation(CombatEntryComponent entry)
    {
        // Defeat is checked when the callback runs, not when it is queued.
        return () =>
        {
            if (IsDefeated == true)
            {
                entry.PlayDeath();
            }
            else if ((IsOffense == true && ServiceLocator.CombatManager.Defense.IsDefeated == true)
                || (IsOffense == false && ServiceLocator.CombatManager.Offense.IsDefeated == true))
            {
                entry.PlayVictory();
            }
            else
            {
                entry.PlayIdle();
            }
        };
    }

    /// <summary>
    /// Updates the teams, updates any formations
    /// </summary>
    public void Update()
    {
        UpdateFormations();
    }

    /// <summary>
    /// Damages entry
    /// </summary>
    public bool DamageEntry(CombatEntryComponent target, CombatEntryComponent dealer, int damage, bool isCrit, bool isAbility)
    {
        // always return true when we are just playing animations
        if (ServiceLocator.CombatManager.AnimationsOnly == true)
        {
            // Returns success without touching health, wards or energy, so the replay does not
            // change state.
            return true;
        }

        if (target.IsInvincible == true)
        {
            // Invincible targets report failure and take no ward or health damage.
            return false;
        }

        bool success = false;
        if (target.IsAlive)
        {
            RoundBattleLog log = ServiceLocator.CombatManager.CurrentRound;
            success = true;

            // apply ward
            int wardDamage = DamageEntryWard(log, target.EntityId, damage);
            // Wards absorb damage before health does. Example: 30 damage against a ward of 10
            // leaves 20 for health and clears the ward.
            damage -= wardDamage;

            Dictionary<string, float> stats = target.GetStats();

            // apply damage
            int healthDamage = 0;
            int hp = log.GetHealth(target.EntityId);
            // Lethal damage only takes what HP remains, so healthDamage and the hate generated
            // never exceed current health. KillEntry passes int.MaxValue to land here for any HP.
            if (hp <= damage)
            {
                healthDamage = hp;
                GenerateDamageHate(dealer, target, hp);

                log.SetHealth(target.EntityId, 0);
                // A dead entry loses its energy, and removing it from the active lists feeds
                // IsDefeated.
                log.SetMeter(target.EntityId, 0);
                if (target.IsHero == true)
                {
                    ActiveHeroes.Remove(target.EntityId);
                }
                else
                {
                    ActiveUnits.Remove(target.EntityId);
                }
            }
            else
            {
                healthDamage = damage;
                GenerateDamageHate(dealer, target, healthDamage);

                log.SetHealth(target.EntityId, hp - damage);
                if (target.HasPendingAbility == false)
                {
                    // Energy gain grows with the square of the percentage of max HP lost, then is
                    // scaled by EnergyDefenseMod. Example: 50 damage on 500 MaxHitPoints is 10%,
                    // so 10² = 100, times a mod of 0.5 gives 50 energy. Entries already holding an
                    // ability gain nothing.
                    log.SetMeter(target.EntityId, log.GetMeter(target.EntityId) + (int)((float)Math.Pow(((float)damage / stats["MaxHitPoints"]) * 100, 2.0) * stats["EnergyDefenseMod"]));
                }

                // generate meter for attacker
                if (isAbility == false)
                {
                    Dictionary<string, float> dealer_stats = dealer.GetStats();
                    int crit_multiplier = (isCrit == true) ? (int)MasterTuningComponent.Instance.CRITICALMultiplier : 1;
                    // The attacker's gain does not depend on the damage dealt: EnergyAttackMod
                    // times ENERGYMax, times the crit multiplier truncated to an int. A 1.5 crit
                    // multiplier therefore counts as 1.
                    log.SetMeter(dealer.EntityId, log.GetMeter(dealer.EntityId) + (int)(dealer_stats["EnergyAttackMod"] * MasterTuningComponent.Instance.ENERGYMax * crit_multiplier));
                }
            }

            if (success == true)
            {
                CombatManager.Log(Name + " Hero Damage, ID: " + target.GetIdForLogging() + ", Damage: " + damage + ", Applied to Ward: " + wardDamage + ", Applied to Health: " + healthDamage);
            }
        }

        return success;
    }


    /// <summary>
    /// Applies ward
    /// </summary>
    public bool ApplyEntryWard(CombatEntryComponent target, int amount)
    {
        bool success = false;
        if (target.IsAlive)
        {
            RoundBattleLog log = ServiceLocator.CombatManager.CurrentRound;
            success = true;
            log.EntryWards[target.EntityId] += amount;
            target.OnApplyWard();
        }

        return success;
    }

    /// <summary>
    /// Damages ward
    /// </summary>
    public int DamageEntryWard(RoundBattleLog round, string entityId, int damage)
    {
        int wardDamage = 0;
        // Throws if the entity has no ward entry. AddCreature only creates one once combat has
        // started.
        int ward = round.EntryWards[entityId];
        if (ward > 0)
        {

            // The ward absorbs at most the incoming damage. Any ward beyond that stays for later
            // hits.
            if (ward <= damage)
            {
                wardDamage = ward;
                round.EntryWards[entityId] = 0;
            }
            else
            {
                wardDamage = damage;
                round.EntryWards[entityId] = ward - damage;
            }
        }

        return wardDamage;
    }

    #region Hate Generation
    /// <summary>
    /// Generate Hate
    /// </summary>
    public void GenerateDamageHate(CombatEntryComponent dealer, CombatEntryComponent target, int damage)
    {
        MasterTuningComponent config = MasterTuningComponent.Instance;
        if (dealer.HateValues.ContainsKey(target.EntityId) == false)
        {
            dealer.HateValues[target.EntityId] = (float)config.INITIALHateMod;
        }
        if (target.HateValues.ContainsKey(dealer.EntityId) == false)
        {
            target.HateValues[dealer.EntityId] = (float)config.INITIALHateMod;
        }

        float distance = Math.Abs(Vector2.Distance(new Vector2(dealer.gameObject.transform.position.x, dealer.gameObject.transform.position.y), new Vector2(target.gameObject.transform.position.x, target.gameObject.transform.position.y)));
        // Hate falls off with the inverse square of distance over DISTANCEFallOffMod. At twice the
        // falloff distance the modifier is 1/4, and at half that distance it is 4. A distance of
        // zero yields an infinite modifier.
        float distModifier = 1f / (float)Math.Pow(Convert.ToDouble(distance) / config.DISTANCEFallOffMod, 2f);

        float hateIncrease = damage * distModifier * (float)config.INCOMINGHateMod;
        float hateDecrease = (damage * (float)config.OUTGOINGHateMod);

        // The dealer's hate toward the target grows by damage times OUTGOINGHateMod with no
        // distance falloff. Only the target's hate toward the dealer is scaled by distance.
        dealer.HateValues[target.EntityId] += hateDecrease;
        target.HateValues[dealer.EntityId] += hateIncrease;
    }
    #endregion


    /// <summary>
    /// Heals entry
    /// </summary>
    public bool HealEntry(CombatEntryComponent target, CombatEntryComponent dealer, int amount)
    {
        bool success = false;
        if (target.IsAlive)
        {
            RoundBattleLog log = ServiceLocator.CombatManager.CurrentRound;
            int hp = log.GetHealth(target.EntityId);
            int max_hp = (int)ServiceLocator.CombatManager.GetEntryMaxHp(target.EntityId);
            if (hp < max_hp)
            {
                // Healing is capped at max HP. The return value is the health actually gained,
                // which also drives the heal hate. An entry already at full health returns false
                // and generates no hate.
                int health = Mathf.Min(hp + amount, max_hp);
                int recovered = health - hp;

                target.OpponentTeam.GenerateHealHate(dealer, recovered);

                log.SetHealth(target.EntityId, health);

                success = true;
            }
        }

        return success;
    }

    /// <summary>
    /// Generate Healing Hate
    /// </summary>
    public void GenerateHealHate(CombatEntryComponent caster, int recovered)
    {
        MasterTuningComponent config = MasterTuningComponent.Instance;

        // Every entry on this team gains hate toward the healer. HealEntry calls this on the
        // healed target's opposing team, so the enemies of the healed side grow to hate the
        // caster.
        foreach (KeyValuePair<string, CombatEntryComponent> pair in Entries)
        {
            if (pair.Value.HateValues.ContainsKey(caster.EntityId) == false)
            {
                pair.Value.HateValues[caster.EntityId] = (float)config.INITIALHateMod;
            }

            float distance = Math.Abs(Vector3.Distance(new Vector3(caster.gameObject.transform.position.x, caster.gameObject.transform.position.y), new Vector3(pair.Value.gameObject.transform.position.x, pair.Value.gameObject.transform.position.y)));
            // The falloff here divides before converting to double, while the damage version
            // converts first. Both give the inverse square of distance over DISTANCEFallOffMod.
            float distModifier = 1f / (float)Math.Pow(Convert.ToDouble(distance / config.DISTANCEFallOffMod), 2f);

            pair.Value.HateValues[caster.EntityId] += (recovered * (float)config.HEALINGHateMod * distModifier);
        }
    }

    /// <summary>
    /// Revive entry
    /// </summary>
    public bool ReviveEntry(CombatEntryComponent target, CombatEntryComponent dealer, float percent)
    {
        bool success = false;
        if (target.HasDied)
        {
            success = true;

            // add back to active
            if (target.IsHero == true)
            {
                // The entry rejoins the active lists before it is healed, so IsDefeated counts it
                // again. This happens even if the heal applies nothing.
                ActiveHeroes.Add(target.EntityId);
            }
            else
            {
                ActiveUnits.Add(target.EntityId);
            }

            int max_hp = (int)ServiceLocator.CombatManager.GetEntryMaxHp(target.EntityId);
            // The percent is a fraction of max HP, truncated. Example: 0.25 of 401 gives 100. The
            // revive is applied through HealEntry, which only acts if target.IsAlive already holds
            // for the reviving entry.
            int health = (int)(percent * max_hp);

            HealEntry(target, dealer, health);
        }
        return success;
    }


    /// <summary>
    /// Kill entry
    /// </summary>
    public bool KillEntry(CombatEntryComponent target, CombatEntryComponent dealer)
    {
        return DamageEntry(target, dealer, int.MaxValue, false, true);
    }

    /// <summary>
    /// Add Energy to entry
    /// </summary>
    public bool AddEnergy(CombatEntryComponent target, int amount)
    {
        bool success = false;
        // Energy only goes to living commanders that are neither holding a ready ability nor
        // channeling.
        if (target.IsAlive && target.IsCommander && target.IsAbilityReady == false && target.IsChanneling == false)
        {
            success = true;
            target.OnAddEnergy(amount);
        }

        return success;
    }

    #region Status Effects
    /// <summary>
    /// Adds a status effect to an entry, returns false if can't apply (i.e. already applied)
    /// </summary>
    public bool AddStatusEffect(string entityId, CombatEntryComponent caster, TraitComponent trait, CombatActionComponent actionConfig, CombatEventAction resolveAction)
    {
        CombatEntryComponent entry = Entries[entityId];
        string statusType = StatusEffect.GetTypeFromAction(resolveAction);
        if (entry.IsAlive && entry.IsReviving == false)
        {
            // A status already present is rejected unless the action can stack.
            if (entry.StatusEffects.ContainsKey(statusType) == false || resolveAction.CanStack == true)
            {
                if (entry.CanBeInterrupted == false)
                {
                    // not allowed to interrupt this entry with a crowd control effect
                    if (statusType == "Stun" || statusType == "Sleep")
                    {
                        return false;
                    }
                }

                // create log
                StatusEffectLog log = StatusEffectLog.Create(resolveAction.Key, caster, entry, trait, actionConfig, resolveAction);
                entry.AddStatusEffect(statusType, log);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Removes a status effect from an entry
    /// </summary>
    public bool RemoveStatusEffect(string entityId, CombatEventAction resolveAction)
    {
        string statusType = StatusEffect.GetTypeFromAction(resolveAction);
        bool success = false;

        if (Entries[entityId].StatusEffects.ContainsKey(statusType))
        {
            success = true;
            Entries[entityId].RemoveStatusEffect(statusType);
        }

        return success;
    }
    #endregion
    #endregion

    #region Phase changes
    /// <summary>
    /// Pauses combat
    /// </summary>
    public void Pause(bool pauseAnimations = true)
    {
        foreach (CombatEntryComponent entry in Entries.Values)
        {
            entry.Pause(pauseAnimations);
        }
    }

    public void BulletTime()
    {
        foreach (CombatEntryComponent entry in Entries.Values)
        {
            entry.BulletTime();
        }
    }

    /// <summary>
    /// Resumes combat
    /// </summary>
    public void Resume()
    {
        foreach (CombatEntryComponent entry in Entries.Values)
        {
            entry.Resume();
        }
    }
    #endregion

    #region Utility

    /// <summary>
    /// Checks to see if entry is ready to fight
    /// </summary>
    public bool IsReady(string entityId)
    {
        return Entries.ContainsKey(entityId) && Entries[entityId].IsReady;
    }

    /// <summary>
    /// Checks to see if entry is in a state where they can actually fight
    /// </summary>
    public bool CanFight(string entityId)
    {
        return Entries.ContainsKey(entityId) && Entries[entityId].CanFight;
    }

    /// <summary>
    /// Adds UI child, moves it up a layer
    /// </summary>
    public void AddGameboardUI(GameObject go)
    {
        ServiceLocator.GameboardUIRoot.AddChild(go);
        UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget widget in widgets)
        {
            // Shifts every widget's depth by the negated TOP_LAYER_DEPTH, keeping their relative
            // order.
            widget.depth = -PvpMapScene.TOP_LAYER_DEPTH + widget.depth;
        }
    }


    /// <summary>
    /// Convenience
    /// </summary>
    public EntityPersistentData GetHeroData(string entityId)
    {
        // Falls back to the opponent's heroes. An id found in neither set throws.
        return GameState.Player.Heroes.ContainsKey(entityId) ? GameState.Player.Heroes[entityId] : ServiceLocator.PvpManager.OpponentPlayer.Heroes[entityId];
    }

    /// <summary>
    /// Convenience
    /// </summary>
    public EntityPersistentData GetCreatureData(string entityId)
    {
        return ServiceLocator.PvpManager.AttackUnitData[entityId];
    }


    /// <summary>
    /// Convenience, Gets a creature entry
    /// </summary>
    public CombatEntryComponent GetCreatureEntry(string entityTemplateId)
    {
        foreach (string key in Units.Keys)
        {
            CombatEntryComponent c = Entries[key];
            if (c.EntityTemplateId == entityTemplateId)
            {
                return c;
            }
        }
        return null;
    }

    /// <summary>
    /// Convenience, returns list of all ids
    /// </summary>
    public List<string> GetAllIds()
    {
        return Entries.Keys.ToList<string>();
    }

    /// <summary>
    /// Convenience, returns list of ability heros ids
    /// </summary>
    public List<string> GetAbilityHeroIds()
    {
        // Returns the live list, so callers that change it change the team's leaders.
        return commanderHeroes;
    }
    #endregion
}
