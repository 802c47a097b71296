using UnityEngine;

/// <summary>
/// The game's start: it lives on the first scene's root object, makes the services that the rest
/// of the game finds through ServiceLocator, loads the environment and then the player.
/// </summary>
public class MainGame : MonoBehaviour
{
	public const string START_SCENE = "Main";
	public const string TOWN_HUD_PREFAB = "TownHUD";

	private MapScene town;
	private GameObject townHud;

	private void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
		ServiceLocator.MainGame = this;
		ServiceLocator.CoroutineEngine = this;
		// Uncaught exceptions go to the game's log, and with it to the log upload; the game's own
		// lines are in its log already.
		Application.logMessageReceived -= MainGame.OnEngineLog;
		Application.logMessageReceived += MainGame.OnEngineLog;
		// The managers made below listen for the state load; those of an earlier start must not.
		GameState.OnStateLoaded = null;
		ServiceLocator.time = new GameTime();
		ServiceLocator.time.updateTimers();
		ServiceLocator.ResourceCache = new ResourceCache();
		ServiceLocator.SoundManager = new SoundManager();
		ServiceLocator.UIManager = this.gameObject.AddComponent<UIManager>();
		ServiceLocator.persistence = new PersistenceManager();
		ServiceLocator.ExternalPersistence = new ExternalPersistence(Application.persistentDataPath + "/external_prefs.json");
		ServiceLocator.userIdManager = new UserIdentificationManager();
		ServiceLocator.Stats = new StatsManager();
		ServiceLocator.PlatformGamingNetworkManager = new PlatformGamingNetworkManager();
		ServiceLocator.Guilds = new GuildManager();
		ServiceLocator.Chat = new ChatManager();
		ServiceLocator.Inbox = new InboxManager();
		ServiceLocator.LocalNotifManager = new LocalNotifManager();
		ServiceLocator.SceneManager = this.gameObject.AddComponent<SceneManager>();
		ServiceLocator.PremiumCurrencyManager = new PremiumCurrencyManager();
		ServiceLocator.HeroManager = new HeroManager();
		ServiceLocator.QuestManager = new QuestManager();
		ServiceLocator.DailyBonusManager = new DailyBonusManager();
		ServiceLocator.InventoryReportingManager = new InventoryReportingManager();
		ServiceLocator.Raffle = new Raffle();
		ServiceLocator.AppReview = new AppReview();
		ServiceLocator.RecruitmentManager = new RecruitmentManager();
		ServiceLocator.HospitalManager = new HospitalManager();
		ServiceLocator.ShopManager = new ShopManager();
		ServiceLocator.IAP = new IAPManager();
		ServiceLocator.LtoManager = new LtoManager();
		ServiceLocator.TriggerManager = new TriggerManager();
		ServiceLocator.CombatManager = new CombatManager();
		ServiceLocator.PvpManager = new PvpManager();
		ServiceLocator.PvpManager.Init();
		ServiceLocator.MultiObjectPoolManager = this.gameObject.AddComponent<MultiObjectPoolManager>();
		MainGame.LoadGameData();
		// Made before Start, so a host environment sent to it is applied when the environment loads.
		ServiceLocator.ExternalInterface = ExternalInterface.Init();
	}

	/// <summary>
	/// The entity templates and the tables read from them.
	/// </summary>
	public static void LoadGameData()
	{
		ServiceLocator.Experiments = new ExperimentManager();
		ServiceLocator.Experiments.loadExperimentData(null);
		ServiceLocator.EntityTemplates = new EntityTemplateManager();
		ServiceLocator.EntityTemplates.LoadFromResources();
		ServiceLocator.GrowthCurveManager = new GrowthCurveManager();
		ServiceLocator.GrowthCurveManager.init();
		ServiceLocator.GuildLevelCurveManager = new GuildLevelCurveManager();
		ServiceLocator.GuildLevelCurveManager.init();
		ServiceLocator.GameTuningManager = new GameTuningManager();
		ServiceLocator.GameTuningManager.init();
		ServiceLocator.EventManager = new EventManager();
		ServiceLocator.EventManager.Init();
		ServiceLocator.AchievementManager = new AchievementManager();
		ServiceLocator.GearManager = new GearManager();
		ServiceLocator.JobManager = new JobManager();
		ServiceLocator.JobManager.Init();
		ServiceLocator.Rewards = new Rewards();
		ServiceLocator.UIHookManager = new UIHookManager();
		ServiceLocator.RecordingManager = new RecordingManager();
	}

	private void Start()
	{
		GameState.SessionStartTime = Time.realtimeSinceStartup;
		GameEnvironment.Load(this.OnEnvironmentLoaded);
	}

	private void OnEnvironmentLoaded()
	{
		GameLog.info("Environment " + GameEnvironment.ENVIRONMENT + ", version " + GameConstants.APP_VERSION + ", server " + GameConstants.BASE_SERVER_URL);
		LoginManager.Login(this.ShowTown);
	}

	/// <summary>
	/// The player is in: the town shows, with its HUD under the HUD's UI root.
	/// </summary>
	private void ShowTown()
	{
		ServiceLocator.LtoManager.Initialize();
		if (this.town == null)
		{
			this.town = ServiceLocator.ResourceCache.FetchPrefabFromDisk(MapScene.NAME).GetComponent<MapScene>();
			ServiceLocator.GameboardUIRoot.AddChild(this.town.gameObject);
			ServiceLocator.SceneManager.AddScene(MapScene.NAME, this.town);
			PvpMapScene battle = ServiceLocator.ResourceCache.FetchPrefabFromDisk("PvpMapScene").GetComponent<PvpMapScene>();
			ServiceLocator.GameboardUIRoot.AddChild(battle.gameObject);
			battle.gameObject.SetActive(false);
			ServiceLocator.SceneManager.AddScene("PvpMapScene", battle);
			ViewUserMapScene view = ServiceLocator.ResourceCache.FetchPrefabFromDisk(ViewUserMapScene.NAME).GetComponent<ViewUserMapScene>();
			ServiceLocator.GameboardUIRoot.AddChild(view.gameObject);
			view.gameObject.SetActive(false);
			ServiceLocator.SceneManager.AddScene(ViewUserMapScene.NAME, view);
			this.townHud = ServiceLocator.ResourceCache.FetchPrefabFromDisk(TOWN_HUD_PREFAB);
			ServiceLocator.HUDUIRoot.AddChild(this.townHud);
		}
		ServiceLocator.SceneManager.ShowScene(MapScene.NAME);
		TownHUD hud = this.townHud.GetComponent<TownHUD>();
		hud.ShowHud();
		hud.Submenu.Refresh();
		this.town.ProcessAutoPopups();
	}

	private static void OnEngineLog(string logString, string stackTrace, LogType type)
	{
		if (type == LogType.Exception)
		{
			GameLog.HandleUnityLog(logString, stackTrace, type);
		}
	}

	private void Update()
	{
		ServiceLocator.time.updateTimers();
		GameLog.checkBatch();
	}

	/// <summary>
	/// Going to the background or closing schedules the local notifications; coming back cancels them.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		if (GameState.Player == null)
		{
			return;
		}
		if (paused)
		{
			ServiceLocator.LocalNotifManager.ReallyScheduleAllNotifs();
		}
		else
		{
			ServiceLocator.LocalNotifManager.CancelLocalNotifs();
		}
	}

	private void OnApplicationQuit()
	{
		this.OnApplicationPause(true);
	}

	/// <summary>
	/// Something went so wrong that the session can't go on: log it and start over.
	/// </summary>
	public void Panic(string msg)
	{
		GameLog.error("PANIC: " + msg);
		this.Restart();
	}

	public void Restart()
	{
		GameState.IsRestarting = true;
		GameState.Clear();
		// The start scene brings a new MainGame, so this one goes with its object.
		Destroy(this.gameObject);
		Application.LoadLevel(START_SCENE);
	}

	/// <summary>
	/// The developer panel's reset: this device forgets its account, and the restart's login
	/// starts a new one in first play.
	/// </summary>
	public void OnResetConfirmed()
	{
		ServiceLocator.userIdManager.recordAccountCredentials(string.Empty, null);
		this.Restart();
	}
}
