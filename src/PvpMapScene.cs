/*
 * Sets up and runs a battle board for both PvE and PvP. On show it configures an object pool and
 * the camera framing, loads the opponent map's fixtures, and places the defending heroes. Once the
 * scene is ready it places the attacking army. Rig loading is counted through requestedRigs and
 * loadedRigs, and the base OnRigsLoaded runs once every delayed rig has reported in. The intro
 * then chains Intro, the HUD transitions, IntroCloseGate, OnIntroComplete and StartFight. Camera
 * tweens use iTween, whose OnUpdate callbacks are named by string, so those update methods must
 * stay public with unchanged names.
 */
using JsonFx.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PvpMapScene : MapScene {

    public static float DEFAULT_ZOOM = .35f;
    public static Vector3 ROW_OFFSET = new Vector3(-128f, -75f, 0f);
    /// <summary>
    /// Target of FocusOnGate. Its z of -5000 matches the camera depth used by every other camera
    /// position in this class.
    /// </summary>
    public static Vector3 GATE_CAMERA_LOCATION = new Vector3(2295f, 1449f, -5000f);
    /// <summary>
    /// Raises each defender's name tag above its rig when AddRig places the tag.
    /// </summary>
    public static Vector3 HERO_PICK_OFFSET = new Vector3(0f, 80f, 0f);
    public static float GATE_CAMERA_ZOOM = .8f;
    public static Vector3 SUB_ROW_OFFSET = new Vector3(0f, -50f, 0f);
    /// <summary>
    /// AddTeamToMap caps a sub-row at this many heroes, except for rows of 9 to 14 heroes, which
    /// are halved instead.
    /// </summary>
    public static int SUB_ROW_MAX_SIZE = 8;
    public static int BOTTOM_LAYER_DEPTH = 0;
    /// <summary>
    /// Base value that ConvertToTopLayerDepth builds on.
    /// </summary>
    public static int TOP_LAYER_DEPTH = -2000;

    /// <summary>
    /// Tile position and size of the gatehouse fixture, recorded while OnShow walks the map's
    /// fixtures.
    /// </summary>
    protected int gatehouseXPos;
    protected int gatehouseYPos;
    protected int gatehouseXSize;
    protected int gatehouseYSize;

    /// <summary>
    /// World z of the loaded gatehouse object, set in OnFixtureLoaded once its object exists.
    /// </summary>
    public float gatehouseDepth {
        get;
        protected set;
    }

    /// <summary>
    /// Only rigs created with delayPosition increment loadedRigs. Here that means defenders, so
    /// requestedRigs is set to the defender count. OnRigsLoaded fires when the two are equal.
    /// </summary>
    public int requestedRigs;
    public int loadedRigs;

    /// <summary>
    /// The battle framing that IntroCameraPan, ZoomOut and StartFight return the camera to.
    /// </summary>
    protected Vector3 battleCameraPosition;
    protected float battleCameraZoom;

    /// <summary>
    /// Created only in the PvP branch of OnShow and null in PvE, which is why OnHide checks for
    /// null and Intro reads it only under IsPvp.
    /// </summary>
    protected List<HeroPVPPick> HeroPicks;

    /// <summary>
    /// While non-null, UpdateFocusedCamera dollies the camera toward this entry on every Update.
    /// </summary>
    public CombatEntryComponent FocusCameraTarget;

    /// <summary>
    /// Created by name in OnShow and deleted under the same name in OnHide.
    /// </summary>
    public MultiObjectPool AssetPool;

    #region MapScene Implementation

    public override void OnShow() {
        TimeTracker.StartTime("Total.Scene");
        TimeTracker.StartTime("Exec.OnShow");

        // Keeps the device awake for the battle. OnHide restores the system setting.
        Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;

        AssetPool = ServiceLocator.MultiObjectPoolManager.createPool("PvpMapScene");
        AssetPool.AutoCreatePools = false;
        AssetPool.TagObjectsOnInit = true;
        AssetPool.AddPool("MiniFlyupText", 10, 50);
        AssetPool.AddPool("PVPDodgeText", 1, 5);

        //temp impacts
        AssetPool.AddPool("Fx/PVPVfx/HeroImpact", 5, 20);
        AssetPool.AddPool("Fx/PVPVfx/AbilityReadyVfx", 1, 5);
        AssetPool.AddPool("Fx/PVPVfx/NewHeroTraits/DMSmokeProjectile", 5, 20);

        // The zoom floor is raised again later: to initialCameraZoom in PvP, and to
        // battleCameraZoom once StartFight runs.
        minZoom = .35f;

        // default zoom settings for non-PVP battles, overridden in pvp load
        battleCameraPosition = new Vector3(2360, 1190, -5000);
        battleCameraZoom = PvpMapScene.DEFAULT_ZOOM;
        transitionCameraZoom = battleCameraZoom;
        TransitionZoomBounds = new Vector2(1f, 1f);
        initialCameraPosition = battleCameraPosition;
        initialCameraZoom = battleCameraZoom;

        // WorldMin.x is moved to 200 for the PvP intro and put back to -350 by StartFight.
        WorldMax = new Vector2(4946f, 2680f);
        WorldMin = new Vector2(-350f, -160f);

        groundLayerAsset = "PvpGroundLayer";
        groundLayerPosition = new Vector3(-3783f, -2161f, 100f);

        mapLoaded = true;

        //pve prep
        if(!ServiceLocator.PvpManager.IsPvp) {
            // In PvE the camera settings come from the combat template's CombatComponent rather
            // than the constants above.
            GameObject rawEntity = ServiceLocator.EntityTemplates.getEntityTemplateByName(ServiceLocator.PvpManager.CombatEntityTemplateId);
            CombatComponent cbc = rawEntity.GetComponent<CombatComponent>();
            initialCameraZoom = (float)cbc.CameraZoom;

            if(!string.IsNullOrEmpty(cbc.CameraPosition)) {
                // CameraPosition is read as "x,y". Each part goes through Convert.ToInt32, so a
                // non-integer part throws, and z stays at -5000.
                string[] pos = cbc.CameraPosition.Split(new Char[] { ',' });
                initialCameraPosition.x = System.Convert.ToInt32(pos[0]);
                initialCameraPosition.y = System.Convert.ToInt32(pos[1]);
            }

            if(!string.IsNullOrEmpty(cbc.Board)) {
                groundLayerAsset = cbc.Board;
            }
            // Only whether AlphaColor is non-empty is checked; it switches the spotlight on and
            // its value is not read here.
            if(!string.IsNullOrEmpty(cbc.AlphaColor)) {
                ServiceLocator.GameboardSpotlight.gameObject.SetActive(true);
            }
        } else {
            // Must exist before the defenders' AddRig callbacks add name tags to it.
            HeroPicks = new List<HeroPVPPick>();

            transitionCameraZoom = 0.3761882f;
            initialCameraZoom = 0.5f;
            initialCameraPosition = new Vector3(3060, 1610, -5000);
            // In PvP the player cannot zoom out past the opening view until StartFight lowers the
            // floor.
            minZoom = initialCameraZoom;
            WorldMin.x = 200;
        }

        // Opened from the HUD's submenu with no battle loaded, the battle map is empty.
        GameState.Map = ServiceLocator.PvpManager.OpponentMap ?? new Map();
        // Runs after GameState.Map is assigned, so the map built is the opponent's map or the
        // empty one.
        InitMap();
        // Reset before any defender rig is requested so the counting in AddRig starts from zero.
        loadedRigs = 0;

        InitCamera();
        ServiceLocator.CombatManager.Init();

        List<EntityPersistentData> defenders = new List<EntityPersistentData>();
        List<EntityPersistentData> fixtures = new List<EntityPersistentData>();

        List<string> removals = new List<string>();

        // First pass drops fixtures without a StatisticsComponent that lie outside Y -11..17 or
        // beyond X 60. Keys are collected first because removing from a Dictionary while
        // enumerating it throws.
        foreach(KeyValuePair<string, EntityPersistentData> lpData in GameState.Map.Fixtures) {
            GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(lpData.Value.EntityTemplateId);

            if(entityTemplate.GetComponent<StatisticsComponent>() == null) {
                if(lpData.Value.Fixture.YPos > 17 ||
                   lpData.Value.Fixture.YPos < -11 ||
                   lpData.Value.Fixture.XPos > 60) {
                    removals.Add(lpData.Key);
                }
            }
        }

        foreach(string remove in removals) {
            GameState.Map.Fixtures.Remove(remove);
        }

        // Counted after the removals. With zero fixtures no load callback would ever arrive, so
        // fixturesLoaded is set directly.
        requestedFixtures = GameState.Map.Fixtures.Count;

        if(requestedFixtures == 0) {
            fixturesLoaded = true;
        }

        int totalNumLeaders = 0;
        int totalNumTroops = 0;

        // Second pass loads each remaining fixture and totals the defender slots.
        foreach(KeyValuePair<string, EntityPersistentData> lpData in GameState.Map.Fixtures) {
            GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(lpData.Value.EntityTemplateId);

            PvpUnitComponent defender = entityTemplate.GetComponent<PvpUnitComponent>();
            CombatAIComponent cbc = entityTemplate.GetComponent<CombatAIComponent>();

            if(entityTemplate.Inherits("e_building_gatehouse_base")) {
                gatehouseXPos = lpData.Value.Fixture.XPos;
                gatehouseYPos = lpData.Value.Fixture.YPos;
                gatehouseXSize = entityTemplate.GetComponent<FixtureComponent>().XSize;
                gatehouseYSize = entityTemplate.GetComponent<FixtureComponent>().YSize;
            }

            // These shifts change GameState.Map's fixture data in place. Plain fixtures move two
            // tiles to lower X, while units and AI fixtures get a 0.3 tile offset instead.
            if(defender == null && cbc == null) {
                lpData.Value.Fixture.XPos -= 2;
            } else {
                lpData.Value.Fixture.XTileOffset += 0.3f;
            }

            // The summed LeaderCount and DefenderCount become the slot caps used when filling the
            // PvP defense below.
            DefensiveComponent defenseComponent = entityTemplate.GetComponent<DefensiveComponent>();
            if(defenseComponent != null) {
                totalNumLeaders += defenseComponent.LeaderCount;
                totalNumTroops += defenseComponent.DefenderCount;
            }

            fixtures.Add(lpData.Value);
            FixtureComponent fixture = entityTemplate.GetComponent<FixtureComponent>();
            AssetComponent asset = entityTemplate.GetComponent<AssetComponent>();
            // Each load finishes in the OnFixtureLoaded override below.
            LoadFixture(fixture, asset, lpData.Value, false, false, false);
        }


        List<EntityPersistentData> playerTroops = new List<EntityPersistentData>();
        List<EntityPersistentData> playerLeaders = new List<EntityPersistentData>();

        // PvE: every opponent hero defends, split into leaders and troops by
        // heroConfig.IsCommander.
        if(!ServiceLocator.PvpManager.IsPvp) {
            defenders = ServiceLocator.PvpManager.OpponentPlayer.Heroes.Values.ToList();
            foreach(EntityPersistentData data in defenders) {
                if(data.Stats.heroConfig != null && data.Stats.heroConfig.IsCommander) {
                    playerLeaders.Add(data);
                } else {
                    playerTroops.Add(data);
                }
            }
        } else if(ServiceLocator.PvpManager.OpponentPlayer != null) {
            // PvP: heroes are sorted with Util.HeroSort, so the fill pass below takes them in that
            // order.
            List<EntityPersistentData> opponentHeroes = ServiceLocator.
                        PvpManager.
                        OpponentPlayer.
                        Heroes.
                        Values.ToList();

            opponentHeroes.Sort(Util.HeroSort);

            // The heroes the opponent assigned to defense go in first, with no cap applied.
            foreach(EntityPersistentData hero in opponentHeroes) {
                if(ServiceLocator.PvpManager.OpponentPlayer.DefenseLeaders.Contains(hero.EntityId)) {
                    playerLeaders.Add(hero);
                    defenders.Add(hero);
                } else if(ServiceLocator.PvpManager.OpponentPlayer.DefenseTroops.Contains(hero.EntityId)) {
                    playerTroops.Add(hero);
                    defenders.Add(hero);
                }
            }

            // Empty slots are then filled in sort order: leaders until totalNumLeaders is reached,
            // then troops up to totalNumTroops. For example, with 2 leader slots and 1 assigned
            // leader, the first unassigned hero becomes a leader and later ones become troops.
            foreach(EntityPersistentData hero in opponentHeroes) {
                if(playerLeaders.Count < totalNumLeaders) {
                    if(!playerLeaders.Contains(hero) && !playerTroops.Contains(hero)) {
                        playerLeaders.Add(hero);
                        defenders.Add(hero);
                    }
                } else {
                    if(playerTroops.Count < totalNumTroops &&
                          !playerLeaders.Contains(hero) && !playerTroops.Contains(hero)) {
                        playerTroops.Add(hero);
                        defenders.Add(hero);
                    }
                }
            }
        }

        // Defenders start at tile 43,3 with a negative x scale, which mirrors them horizontally
        // against the attackers at 36,3.
        if(defenders.Count > 0) {
            requestedRigs = defenders.Count;
            // pos 43,3
            AddTeamToMap(playerTroops, playerLeaders, GetTilePosition(43, 3), new Vector3(-0.75f, 0.75f, 1f), false);
            ServiceLocator.CombatManager.Defense.LoadAllHeroes();
        } else {
            // With no defenders no rig callback would fire, so team and rig completion are
            // signalled here directly.
            ServiceLocator.CombatManager.OnTeamLoaded();
            OnRigsLoaded();
        }

        TimeTracker.DeltaTime("Exec.OnShow");
        TimeTracker.StartTime("Load.Rigs");
        TimeTracker.StartTime("Load.Fixtures");
    }

    /// <summary>
    /// Called as each fixture's load completes. It registers combat fixtures with the defense
    /// before handing the fixture to the base class.
    /// </summary>
    protected override void OnFixtureLoaded(string entityId, string entityTemplateId, GameObject fixture, EntityPersistentData fixtureData) {
        GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(entityTemplateId);

        if(entityTemplate.Inherits("e_building_gatehouse_base")) {
            gatehouseDepth = fixture.transform.position.z;
        }

        AssetComponent assetComponent = entityTemplate.GetComponent<AssetComponent>();

        // When a destroyed-state asset exists, it is created hidden at the fixture's position.
        // Registration and the base call wait for that async create, so Defense receives both
        // objects, even if the created one is null.
        if(!string.IsNullOrEmpty(assetComponent.FixtureStates.Destroyed)) {
            ServiceLocator.ResourceCache.Create(assetComponent.FixtureStates.Destroyed, FixtureContainer, delegate (GameObject destroyedFixture) {
                if(destroyedFixture != null) {
                    destroyedFixture.transform.parent = FixtureContainer.transform;
                    destroyedFixture.transform.position = fixture.transform.position;
                    destroyedFixture.SetActive(false);
                }

                if(entityTemplate.HasComponent<CombatAIComponent>()) {
                    ServiceLocator.CombatManager.Defense.AddFixture(entityId, entityTemplateId, fixture, destroyedFixture);
                }
                base.OnFixtureLoaded(entityId, entityTemplateId, fixture, fixtureData);
            }, false);
        } else {
            if(entityTemplate.HasComponent<CombatAIComponent>()) {
                ServiceLocator.CombatManager.Defense.AddFixture(entityId, entityTemplateId, fixture);
            }
            base.OnFixtureLoaded(entityId, entityTemplateId, fixture, fixtureData);
        }

    }

    /// <summary>
    /// Places the attackers after the defenders that OnShow started loading.
    /// </summary>
    public override void OnSceneReady() {
        // The empty battle map of the submenu has no battle to set up.
        if(ServiceLocator.PvpManager.OpponentMap == null) {
            return;
        }

        AddPlayerArmy();

        if(!string.IsNullOrEmpty(ServiceLocator.PvpManager.CombatEntityTemplateId)) {
            JB.StartCombatMilestone(ServiceLocator.PvpManager.CombatEntityTemplateId);
        }
        if(ServiceLocator.PvpManager.IsPvp) {
            // In PvP, touch input is set up only once the scene transition finishes.
            ServiceLocator.SceneManager.OnSceneTransitionCompleteCallback += delegate {
                InitEasyTouch();
            };
        }
    }

    public override void OnSceneTransitionComplete() {
    }

    /// <summary>
    /// PvP first shows the opponent-view HUD, from which the fight starts later. PvE goes straight
    /// into the intro.
    /// </summary>
    public void OnTeamsLoaded() {
        if(ServiceLocator.PvpManager.IsPvp) {
            InitHUD("PvpViewOpponentHUD");
            HUD.GetComponent<PvpViewOpponentHUD>().Init();
        } else {
            Intro();
        }
    }

    /// <summary>
    /// Undoes OnShow: restores the sleep setting, deletes the pool, and destroys every rig and name
    /// tag. The player's map is then restored.
    /// </summary>
    public override void OnHide() {
        Screen.sleepTimeout = (int)SleepTimeout.SystemSetting;

        base.OnHide();

        ServiceLocator.MultiObjectPoolManager.deletePool("PvpMapScene");

        // The rigs are destroyed before CombatManager.Clear, while its dictionaries still hold
        // them.
        foreach(KeyValuePair<string, GameObject> data in ServiceLocator.CombatManager.Offense.Heroes) {
            Destroy(data.Value);
        }

        foreach(KeyValuePair<string, GameObject> data in ServiceLocator.CombatManager.Offense.Units) {
            Destroy(data.Value);
        }

        foreach(KeyValuePair<string, GameObject> data in ServiceLocator.CombatManager.Defense.Heroes) {
            Destroy(data.Value);
        }

        // The defenders' name tags of a town left before the fight (back, find next) go with it.
        if(HeroPicks != null) {
            foreach(HeroPVPPick pick in HeroPicks) {
                if(pick != null) {
                    Destroy(pick.gameObject);
                }
            }
        }

        Destroy(HUD);
        GameState.Map = GameState.PlayerMap;

        ServiceLocator.CombatManager.Clear();
    }

    #endregion

    #region Intro methods

    /// <summary>
    /// Touch stays disabled until StartFight re-enables it.
    /// </summary>
    public void Intro() {

        DisableAllTouchInteractions();

        if(ServiceLocator.PvpManager.IsPvp) {
            IntroCameraPan();
            EnterPlayerArmy();
            // The HUD's exit transition chains into EnterPvpCombatHUD, so PvP reaches the same
            // path that PvE calls directly.
            ExitPvpViewOpponentHUD();

            foreach(HeroPVPPick pick in HeroPicks) {
                // Each name tag fades over 0.5 s, and the tween's object (the tag itself) is
                // destroyed when it finishes.
                TweenAlpha fade = pick.gameObject.AddComponent<TweenAlpha>();
                fade.from = 1.0f;
                fade.to = 0.0f;
                fade.duration = 0.5f;

                fade.AddOnFinished(delegate {
                    Destroy(fade.gameObject);
                });

                fade.Play();
            }
        } else {
            EnterPvpCombatHUD();
        }
    }

    /// <summary>
    /// zoomScale is the inverse of the zoom value, so the tween runs on 1/zoomScale and
    /// UpdateIntroCameraZoom inverts back. For example, zoomScale 2 tweens from 0.5 to 0.35, ending
    /// at about 2.857. The zoom and move both last 2 s with the same easing, so they finish
    /// together.
    /// </summary>
    protected void IntroCameraPan() {
        ServiceLocator.GameboardCamera.DoSmoothing = true;

        Hashtable ht = new Hashtable();
        ht["from"] = 1 / ServiceLocator.GameboardCamera.zoomScale;
        ht["to"] = battleCameraZoom;
        ht["time"] = 2.0f;
        ht["OnUpdate"] = "UpdateIntroCameraZoom";
        ht["easetype"] = iTween.EaseType.easeOutQuad;

        iTween.ValueTo(this.gameObject, ht);
        iTween.MoveTo(ServiceLocator.GameboardCamera.gameObject, iTween.Hash(
            "time", 2f,
            "position", battleCameraPosition,
            "easetype", iTween.EaseType.easeOutQuad));
    }

    public void UpdateIntroCameraZoom(float value) {
        ServiceLocator.GameboardCamera.zoomScale = 1 / value;
    }

    /// <summary>
    /// Runs each offense entry from its shifted spawn position to StartPos over 1.5 s, then calls
    /// PlayDefaultAnimation on it.
    /// </summary>
    public void EnterPlayerArmy() {
        foreach(CombatEntryComponent cec in ServiceLocator.CombatManager.Offense.Entries.Values) {
            cec.GetComponent<RigComponent>().PlayAnimation("FrontRun", true, true);

            iTween.MoveTo(cec.gameObject, iTween.Hash(
                "time", 1.5f,
                "position", cec.StartPos,
                "easetype", "linear",
                "oncompletetarget", cec.gameObject,
                "oncomplete", "PlayDefaultAnimation"

            ));
        }
    }

    protected void ExitPvpViewOpponentHUD() {
        HUD.GetComponent<PvpViewOpponentHUD>().
            TransitionOut(EnterPvpCombatHUD);
    }

    /// <summary>
    /// Creates the combat HUD. Its intro transition continues into IntroCloseGate.
    /// </summary>
    protected void EnterPvpCombatHUD() {
        if(GameConstants.ENABLE_PVP_GUIDE) {
            Terrain.ToggleGuideLayer(true);
        }

        InitCombatHUD();
        HUD.GetComponent<PvpCombatHUD>().
            TransitionIn(IntroCloseGate);
    }

    /// <summary>
    /// When CloseGate reports that a gate was closed, the intro waits a timeout of 1 before
    /// finishing. Otherwise it finishes at once.
    /// </summary>
    protected void IntroCloseGate() {
        if(CloseGate()) {
            this.SetTimeout(1, OnIntroComplete);
        } else {
            OnIntroComplete();
        }
    }

    protected void OnIntroComplete() {
        if(ServiceLocator.PvpManager.IsPvp) {
            int totalNumOffense = 0;
            // Counts the offense entries to size the charge sound: more than 8 is large, 5 to 8 is
            // medium, and fewer than 5 is small.
            foreach(CombatEntryComponent crc in ServiceLocator.CombatManager.Offense.Entries.Values) {
                totalNumOffense++;
            }

            if(totalNumOffense > 8) {
                ServiceLocator.SoundManager.PlayClip("GM_Combat_charge_large_01");
            } else if(totalNumOffense >= 5) {
                ServiceLocator.SoundManager.PlayClip("GM_Combat_charge_medium_01");
            } else {
                ServiceLocator.SoundManager.PlayClip("GM_Combat_charge_small_01");
            }


            StartFight();
        } else {
            // PvE hands StartFight to the combat manager to call when it is ready.
            ServiceLocator.CombatManager.TriggerOnStart(StartFight);
        }
    }
    #endregion

    #region Load Methods
    /// <summary>
    /// Destroys any existing HUD first, so only one HUD hangs under the UI root at a time.
    /// </summary>
    protected void InitHUD(string name) {
        if(HUD != null) {
            Destroy(HUD);
        }

        HUD = ServiceLocator.ResourceCache.FetchPrefabFromDisk(name);
        ServiceLocator.UIManager.UIRoot.AddChild(HUD);
        HUD.transform.localPosition = new Vector3(0f, 0f, -5f);
        HUD.transform.localScale = Vector3.one;
    }

    public void AddPlayerArmy() {
        if(ServiceLocator.PvpManager.AttackUnits != null) {
            AddAttackUnitsToMap(ServiceLocator.PvpManager.AttackUnitData);
        }

        List<EntityPersistentData> troops = new List<EntityPersistentData>();
        // Looks up heroes by id in the player's Heroes dictionary; an id that is not present
        // throws KeyNotFoundException.
        foreach(string id in ServiceLocator.PvpManager.TroopIds) {
            troops.Add(GameState.Player.Heroes[id]);
        }

        List<EntityPersistentData> leaders = new List<EntityPersistentData>();
        foreach(string id in ServiceLocator.PvpManager.LeaderIds) {
            leaders.Add(GameState.Player.Heroes[id]);
        }


        // pos 36,3
        AddTeamToMap(troops, leaders, GetTilePosition(36, 3), new Vector3(0.75f, 0.75f, 1f), true);

        ServiceLocator.CombatManager.Offense.LoadAllHeroes();

        //jank hack for depth
        Vector3 combatoffset = new Vector3(-850f, -500f, 0f);
        // StartPos is where each hero ends up: its placed position plus (-850, -500).
        foreach(CombatEntryComponent cec in ServiceLocator.CombatManager.Offense.Entries.Values) {
            if(cec.IsHero) {
                cec.StartPos = cec.gameObject.transform.position + combatoffset;
            }
        }

        // In PvP the offset becomes (-1275, -750). Heroes then start (425, 250) short of StartPos,
        // and EnterPlayerArmy runs them the rest of the way. In PvE they are placed exactly at
        // StartPos.
        if(ServiceLocator.PvpManager.IsPvp) {
            combatoffset *= 1.5f;
        }

        foreach(CombatEntryComponent cec in ServiceLocator.CombatManager.Offense.Entries.Values) {
            if(cec.IsHero) {
                cec.gameObject.transform.position = cec.gameObject.transform.position + combatoffset;
            } else if(cec.IsCreature && ServiceLocator.PvpManager.IsPvp) {
                // PvP creatures go a third of the offset, (-425, -250), from their StartPos, which
                // is not set in this method.
                cec.gameObject.transform.position = cec.StartPos + (combatoffset / 3);
            }
            // Depth is recomputed after the move.
            cec.ResetDepth();
        }
    }

    /// <summary>
    /// Slot positions come from the attack formation template, looked up by each unit's template
    /// id. Each unit is registered with a count of 1.
    /// </summary>
    public void AddAttackUnitsToMap(Dictionary<string, EntityPersistentData> units) {
        GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName("e_formation_attack_01");
        FormationComponent fc = entityTemplate.GetComponent<FormationComponent>();

        foreach(KeyValuePair<string, EntityPersistentData> data in units) {
            GameObject unitObject = AddCreature(data.Value, fc.GetUnitPosition(data.Value.EntityTemplateId));
            ServiceLocator.CombatManager.Offense.AddCreature(data.Value.EntityTemplateId, 1, unitObject);
        }
    }

    /// <summary>
    /// Loads the creature's rig at the given position. If combat has already started, it fades in
    /// over 0.25 s once its init finishes.
    /// </summary>
    public GameObject AddCreature(EntityPersistentData data, Vector3 pos) {
        GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(data.EntityTemplateId);
        AssetComponent assetComponent = entityTemplate.GetComponent<AssetComponent>();

        JuiceboxCharacterController crm = JuiceboxCharacterController.LoadCharacter(assetComponent);

        GameObject creature = crm.gameObject;
        creature.transform.position = pos;
        RigComponent crc = creature.AddComponent<RigComponent>();
        crc.EntityTemplateId = data.EntityTemplateId;
        crc.Init(data, "PvpIdle", delegate {

            crc.PlayDefaultAnimation();
            if(ServiceLocator.CombatManager.isStarted) {
                crc.FadeIn(0.25f);
            }
        });
        return creature;
    }

    public override void OnSceneIsAboutToBeShown() {
    }

    public void InitCombatHUD() {
        InitHUD("PvpCombatHUD");
        HUD.GetComponent<PvpCombatHUD>().Init();
    }

    /// <summary>
    /// Ends the intro: the zoom floor becomes the battle zoom and the world's left bound returns to
    /// -350. The camera reset targets become the battle framing, then touch, music and combat
    /// start.
    /// </summary>
    public void StartFight() {
        GameLog.SessionLog("Combat Began");

        // no longer allow zooming out past combat view in combat
        minZoom = battleCameraZoom;
        WorldMin.x = -350;
        UpdateCameraBounds();

        initialCameraPosition = battleCameraPosition;
        transitionCameraZoom = battleCameraZoom;

        EnableAllTouchInteractions();
        ServiceLocator.SoundManager.AddBackgroundMusic("CombatTheme", true);
        ServiceLocator.SoundManager.DisableAmbience();
        ServiceLocator.CombatManager.Start();
    }

    /// <summary>
    /// Groups heroes by their template's Row. Each row is spread into sub-rows with alternating
    /// sideways spacing and random jitter around initialPos.
    /// </summary>
    public void AddTeamToMap(List<EntityPersistentData> troops, List<EntityPersistentData> leaders, Vector3 initialPos, Vector3 scale, bool isPlayerTeam) {
        CombatTeam activeCombatController = isPlayerTeam ? ServiceLocator.CombatManager.Offense : ServiceLocator.CombatManager.Defense;

        // Troops come before leaders, so within a row the troops take the first slots.
        List<EntityPersistentData> allHeroes = troops.Concat(leaders).ToList();

        var heroRows = new Dictionary<int, List<EntityPersistentData>>();

        // sort heroes into lists by row
        for(int i = 0; i < allHeroes.Count; i++) {
            EntityPersistentData data = allHeroes[i];
            GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(Util.ParseTarget(data.EntityTemplateId));

            // Create new character and give him/her some stats if for some reason the template has changed
            if(entityTemplate == null) {
                data.EntityTemplateId = "e_hero_fighter_male";
                data.Stats.ResetEquipment();
                entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(
                    Util.ParseTarget(data.EntityTemplateId)
                );
                List<string> keys = entityTemplate.GetStats().GetAllTraits();

                var copied = new Dictionary<string, int>();
                foreach(var key in keys) {
                    foreach(var item in data.Stats.Traits) {
                        if(key.Substring(key.Length - 2) == item.Key.Substring(item.Key.Length - 2)) {
                            copied[key] = item.Value;
                        }
                    }
                }
                data.Stats.Traits = copied;
            }

            // Rows are placed by their Row value, not by dictionary order, so the iteration order
            // of heroRows does not affect positions.
            StatisticsComponent entityStats = entityTemplate.GetStats();
            int row = entityStats.Row;
            if(!heroRows.ContainsKey(row)) {
                heroRows[row] = new List<EntityPersistentData>(); // make a new row if it does not exist
            }
            heroRows[row].Add(data);
        }

        foreach(KeyValuePair<int, List<EntityPersistentData>> heroRow in heroRows) {
            int rowIdx = heroRow.Key;
            int subRowMaxLength = SUB_ROW_MAX_SIZE;
            // Rows of 9 to 14 heroes are halved with integer division. For example, 11 heroes give
            // a length of 5 and sub-rows of 5, 5 and 1. Rows of 15 or more keep 8 per sub-row.
            if(heroRow.Value.Count > SUB_ROW_MAX_SIZE && heroRow.Value.Count < 15) {
                subRowMaxLength = heroRow.Value.Count / 2;
            }


            Vector3 originPos = GetTilePosition(0, 0);
            // Each Row value steps three tiles back along X. Each sub-row steps one tile along (1,
            // -1).
            Vector3 heroStep = GetTilePosition(-3, 0) - originPos;
            Vector3 rowStep = GetTilePosition(1, -1) - originPos;

            for(int i = 0; i < heroRow.Value.Count; i++) {
                EntityPersistentData hero = heroRow.Value[i];
                int subrowIdx = i / subRowMaxLength;
                int spaceSymmetery = (i % 2) == 0 ? 1 : -1;
                // Integer division runs before the float conversion, so slots alternate around the
                // centre: for i = 0..4 the offsets are 0, -1, 1, -2, 2.
                float spacePadding = ((i % subRowMaxLength) + 1) / 2 * spaceSymmetery;

                float spreadFactor = ((i % subRowMaxLength) + 1) / 2 * spaceSymmetery;

                Vector3 subRowAdjustment = GetTilePosition(0f, 2f * spacePadding) - originPos;

                Vector3 combatPos = heroStep * rowIdx + rowStep * subrowIdx;
                // The jitter window slides with the slot. For example, a spread of -2 gives a
                // range of -105..5 on each axis.
                Vector3 combatJitter = new Vector3(
                                                UnityEngine.Random.Range(-55 + 25 * spreadFactor, 55 + 25 * spreadFactor),
                                                UnityEngine.Random.Range(-55 + 25 * spreadFactor, 55 + 25 * spreadFactor),
                                                0f
                                              );
                // Defenders mirror the row and sub-row steps to the opposite side. The sideways
                // spacing and jitter are not mirrored.
                if(!isPlayerTeam) {
                    combatPos *= -1;
                }

                // Only defenders (delayPosition true) are positioned in the load callback and
                // counted toward requestedRigs.
                GameObject rig = AddRig(hero.EntityId, hero, scale, initialPos + subRowAdjustment + combatPos + combatJitter, isPlayerTeam, !isPlayerTeam);

                bool heroIsLeader = leaders.Contains(hero);
                activeCombatController.AddHero(hero.EntityId, hero.EntityTemplateId, rig, heroIsLeader, false);
            }
        }
    }

    /// <summary>
    /// Loads and scales a hero rig. With delayPosition, the position, animation, random offset,
    /// optional PvP name tag and the rig count all wait for RigComponent's init callback.
    /// </summary>
    public GameObject AddRig(string key, EntityPersistentData heroData, Vector3 scale, Vector3 pos, bool isOffense, bool delayPosition = true) {
        GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(Util.ParseTarget(heroData.EntityTemplateId));
        AssetComponent asset = entityTemplate.GetComponent<AssetComponent>();
        JuiceboxCharacterController jcc = JuiceboxCharacterController.LoadCharacter(asset);
        GameObject rig = jcc.gameObject;
        rig.transform.localScale = scale;

        RigComponent rc = rig.AddComponent<RigComponent>();
        if(delayPosition) {
            rc.Init(heroData, "PvpIdle", delegate {
                SetRigPosition(rig, pos);
                rc.PlayDefaultAnimation();
                jcc.ApplyRandomOffset();
                if(!isOffense && ServiceLocator.PvpManager.IsPvp) {
                    // Name tags are made only for defenders in PvP. This relies on HeroPicks
                    // having been created in OnShow's PvP branch.
                    GameObject pickobj = ServiceLocator.ResourceCache.FetchPrefabFromDisk("HeroPVPPick");
                    ServiceLocator.CombatManager.AddGameboardUI(pickobj);
                    HeroPVPPick pick = pickobj.GetComponent<HeroPVPPick>();
                    pick.Init(heroData);
                    pickobj.transform.position = rig.transform.position + HERO_PICK_OFFSET;
                    HeroPicks.Add(pick);
                }
                loadedRigs++;
                // The last delayed rig to finish triggers OnRigsLoaded once.
                if(loadedRigs == requestedRigs) {
                    OnRigsLoaded();
                }
            });

        } else {
            rc.Init(heroData, "PvpIdle", null);
            SetRigPosition(rig, pos);
            rc.PlayDefaultAnimation();
        }
        return rig;
    }

    /// <summary>
    /// z comes from the x-shifted position as x/1000 + (y - 10000)/10. For example, a shifted point
    /// (2000, 1000) gets z = 2 - 900 = -898. A lower y gives a more negative z, nearer the camera
    /// at -5000, and x adds a small tiebreak.
    /// </summary>
    public void SetRigPosition(GameObject rig, Vector3 pos) {
        Vector3 shiftedDepth = pos + new Vector3(tileWidth, 0, 0);
        pos.z = (shiftedDepth.x / 1000f) + ((10000 - shiftedDepth.y) / -10f);
        rig.transform.position = pos;
    }
    #endregion

    #region Debug Methods

    /// <summary>
    /// When the guide is enabled its layer is rebuilt every frame. Combat updates before the base
    /// map update, and the focus dolly runs last.
    /// </summary>
    public void Update() {
        if(GameConstants.ENABLE_PVP_GUIDE) {
            RebuildLayer(Terrain.GuideLayerTileMap, 0);
        }

        ServiceLocator.CombatManager.Update();
        base.Update();

        UpdateFocusedCamera();
    }

    #endregion

    /// <summary>
    /// Only the active scene records its total load time and reports readiness to the SceneManager.
    /// </summary>
    public override void OnFinishedLoading() {
        if(ServiceLocator.SceneManager.GetActiveScene() == this) {
            TimeTracker.DeltaTime("Total.Scene");
            MemoryMonitorBehaviour.SetLoadTime(TimeTracker.DeltaTimes["Total.Scene"]);
            ServiceLocator.SceneManager.OnSceneReady();
        }
    }

    #region Camera Methods
    /// <summary>
    /// Focus locking turns off touch input so the player cannot drag against the dolly.
    /// ClearCameraFocusLock turns it back on.
    /// </summary>
    public void SetCameraFocus(CombatEntryComponent cec) {
        FocusCameraTarget = cec;
        ServiceLocator.GameboardCamera.DoSmoothing = true;
        DisableAllTouchInteractions();
    }

    public void ClearCameraFocusLock() {
        FocusCameraTarget = null;
        ServiceLocator.GameboardCamera.DoSmoothing = false;
        EnableAllTouchInteractions();
    }

    public void UpdateFocusedCamera() {

        if(FocusCameraTarget != null) {

            // The target point is 75 units above the entry's BottomTarget, clamped to the camera
            // bounds MinX..MaxX and MinY..MaxY.
            Vector3 clampedCenter = new Vector3((float)Math.Max(MinX, Math.Min(MaxX, FocusCameraTarget.BottomTarget.transform.position.x)),
                                         (float)Math.Max(MinY, Math.Min(MaxY, FocusCameraTarget.BottomTarget.transform.position.y + 75)),
                                        ServiceLocator.GameboardCamera.transform.position.z);

            Vector3 distVector = clampedCenter - ServiceLocator.GameboardCamera.transform.position;
            float dist = distVector.magnitude;

            // MAGIC NUMBER: 
            // Limit dolly speed to a certain max speed
            if(dist > 6f) {
                distVector.Normalize();
                distVector *= 6f;
            }

            ServiceLocator.GameboardCamera.gameObject.transform.position += distVector;
        }
    }

    /// <summary>
    /// Pans over 1 s to the entry, clamped so that at half of maxZoom the view stays inside the
    /// world bounds. The camera only zooms in, never out.
    /// </summary>
    public void FocusOnTarget(CombatEntryComponent targetEntry) {
        ServiceLocator.GameboardCamera.DoSmoothing = true;

        float renderRatio = 1f;
        if(screenDimensions.y > nativeResolution.y) {
            renderRatio = screenDimensions.y / nativeResolution.y;
        }

        float currZoomLevel = ServiceLocator.GameboardCamera.ZoomFactor;
        float desiredZoomLevel = 0.5f * maxZoom;

        // The bounds shrink by half the visible area at the desired zoom. For example, a target
        // width of 2048 at zoom 1 keeps x within WorldMin.x + 1024 to WorldMax.x - 1024, that is
        // 674..3922.
        float refinedMaxX = (this.WorldMax.x - (this.targetResolution.x / (2f * desiredZoomLevel)));
        float refinedMaxY = (this.WorldMax.y - (this.targetResolution.y / (2f * desiredZoomLevel)));

        float refinedMinX = (this.WorldMin.x + (this.targetResolution.x / (2f * desiredZoomLevel)));
        float refinedMinY = (this.WorldMin.y + (this.targetResolution.y / (2f * desiredZoomLevel)));

        iTween.MoveTo(ServiceLocator.GameboardCamera.gameObject, iTween.Hash(
            "position", new Vector3(
            (float)Math.Max(refinedMinX, Math.Min(refinedMaxX, targetEntry.BottomTarget.transform.position.x)),
            (float)Math.Max(refinedMinY, Math.Min(refinedMaxY, targetEntry.BottomTarget.transform.position.y + 75)),
            ServiceLocator.GameboardCamera.transform.position.z),
            "time", 1.0f,
            "easetype", iTween.EaseType.easeOutQuad));

        // The zoom tween is skipped when the camera is already zoomed in at least this far.
        if(currZoomLevel < desiredZoomLevel) {
            Hashtable ht = new Hashtable();
            ht["from"] = ServiceLocator.GameboardCamera.ZoomFactor;
            ht["to"] = desiredZoomLevel;
            ht["time"] = 1.0f;
            ht["easetype"] = iTween.EaseType.easeOutQuad;
            ht["OnComplete"] = "onGameBoardCorrectionComplete";
            ht["OnUpdate"] = "UpdateGameboardCameraZoom";

            iTween.ValueTo(this.gameObject, ht);

        }
    }

    /// <summary>
    /// Linear 1 s move and zoom to the fixed gate framing.
    /// </summary>
    public void FocusOnGate() {
        Hashtable ht = new Hashtable();
        ht["from"] = ServiceLocator.GameboardCamera.ZoomFactor;
        ht["to"] = PvpMapScene.GATE_CAMERA_ZOOM;
        ht["time"] = 1.0f;
        ht["OnUpdate"] = "UpdateGameboardCameraZoom";
        ht["easetype"] = "linear";
        iTween.ValueTo(this.gameObject, ht);

        iTween.MoveTo(ServiceLocator.GameboardCamera.gameObject, iTween.Hash(
            "time", 1.0f,
            "position", PvpMapScene.GATE_CAMERA_LOCATION,
            "easetype", "linear"));
    }

    #endregion

    /// <summary>
    /// Starts three looped positional ambience clips at fixed world points.
    /// </summary>
    public override void SetupAmbienceSources() {
        ServiceLocator.
            SoundManager.
            PlayClip("GM_waterfall_loop_01",
                        true,
                        new Vector3(4667f, 937f, -4000f)
            );

        ServiceLocator.
            SoundManager.
            PlayClip("GM_waterfall_loop_01",
                        true,
                        new Vector3(6510f, 3002f, -4000f)
            );

        ServiceLocator.
            SoundManager.
            PlayClip("GM_ocean_clif_ambience_01",
                        true,
                        new Vector3(7205f, 630f, -4000f)
            );

    }

    /// <summary>
    /// Stops the ambience clips by clip name.
    /// </summary>
    public override void StopAmbienceSources() {
        ServiceLocator.
            SoundManager.
            StopClip("GM_waterfall_loop_01");

        ServiceLocator.
            SoundManager.
            StopClip("GM_ocean_clif_ambience_01");
    }

    #region Camera Updates

    /// <summary>
    /// Eases the camera back to the battle framing over the given time, 1 s by default.
    /// </summary>
    public void ZoomOut(float time = 1.0f) {
        ServiceLocator.GameboardCamera.DoSmoothing = true;

        Hashtable ht = new Hashtable();
        ht["from"] = ServiceLocator.GameboardCamera.ZoomFactor;
        ht["to"] = battleCameraZoom;
        ht["time"] = time;
        ht["OnUpdate"] = "UpdateGameboardCameraZoom";
        ht["easetype"] = iTween.EaseType.easeOutQuad;
        iTween.ValueTo(this.gameObject, ht);

        iTween.MoveTo(ServiceLocator.GameboardCamera.gameObject, iTween.Hash(
            "time", time,
            "position", battleCameraPosition,
            "easetype", iTween.EaseType.easeOutQuad));
    }

    /// <summary>
    /// The iTween OnUpdate target for zoom tweens. It clamps the requested zoom and shifts the
    /// world to keep the zoom point steady.
    /// </summary>
    public void UpdateGameboardCameraZoom(float value) {

        Vector2 invZoomPointAdjusted = zoomPoint / sceneCamera.ZoomFactor;
        float refZoomY = (float)targetResolution.y / (WorldMax.y - WorldMin.y);
        float refZoomX = (float)targetResolution.x / (WorldMax.x - WorldMin.x);
        // The floor is the largest of minZoom and the zooms at which the world just fills the
        // target width and height. For example, a target height of 1536 over the world height of
        // 2840 gives 0.54, above the PvE minZoom of 0.35.
        float refinedMinZoom = Math.Max(refZoomX, Math.Max(refZoomY, minZoom));

        sceneCamera.ZoomFactor = value;
        sceneCamera.ZoomFactor = Mathf.Clamp(sceneCamera.ZoomFactor, refinedMinZoom, maxZoom);

        Vector2 invZoomPointRefined = zoomPoint / sceneCamera.ZoomFactor;

        // Half the change in zoomPoint divided by the zoom, before and after, is the world shift
        // applied below.
        Vector3 worldAdjustment = (invZoomPointAdjusted - invZoomPointRefined) * 0.5f;

        UpdateCameraBounds();
        MoveWorld(worldAdjustment);

    }
    #endregion

    /// <summary>
    /// Maps a depth into the top layer as -2000 + depth/10 - 500. For example, a depth of 1000
    /// gives -2400.
    /// </summary>
    public float ConvertToTopLayerDepth(float depth) {
        return PvpMapScene.TOP_LAYER_DEPTH + (depth / 1000 * 100) - 500;
    }

    #region MapScene Methods
    /// <summary>
    /// Left empty, so the base UI-close, interaction refresh and click handling do not run on the
    /// battle board.
    /// </summary>
    public override void OnUIClosed(bool refocusOnBuilding) {

    }

    public override void RefreshAllInteractions() {
    }

    public override void OnClick(Gesture gesture) {
    }

    #endregion

}
