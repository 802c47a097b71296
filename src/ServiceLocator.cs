/*
 * Holds the game's services as public static fields with no logic or checks of its own. Assigning
 * a field replaces whatever was there, and a field read before it is assigned is null. Other code
 * reads the fields directly: ShopManager reads EntityTemplates and PremiumCurrencyManager, and
 * SceneManager tests UIManager and LoadingScreen for null before using them.
 */
using UnityEngine;

/// <summary>
/// One place where the game's services are found. MainGame fills it at start; screen controllers
/// add the cameras and UI roots of their scene.
/// </summary>
public class ServiceLocator
{
	public static MainGame MainGame;
	public static MonoBehaviour CoroutineEngine;
	public static ExternalInterface ExternalInterface;
	/// <summary>
	/// RushUtil and ShopManager divide its projectedServerTimeInMilliseconds by 1000, so they can
	/// compare it with upgrade complete times and shield end times, which are in seconds.
	/// </summary>
	public static GameTime time;
	public static EntityTemplateManager EntityTemplates;
	public static SceneManager SceneManager;
	public static StatsManager Stats;
	public static GrowthCurveManager GrowthCurveManager;
	public static GuildLevelCurveManager GuildLevelCurveManager;
	public static GameTuningManager GameTuningManager;
	public static ExperimentManager Experiments;
	public static EventManager EventManager;
	public static AchievementManager AchievementManager;
	public static GearManager GearManager;
	public static JobManager JobManager;
	public static Rewards Rewards;
	public static UIHookManager UIHookManager;
	public static RecordingManager RecordingManager;
	public static CombatManager CombatManager;
	public static PvpManager PvpManager;
	public static TriggerManager TriggerManager;
	public static MultiObjectPoolManager MultiObjectPoolManager;
	public static UIManager UIManager;
	public static PremiumCurrencyManager PremiumCurrencyManager;
	public static HeroManager HeroManager;
	public static QuestManager QuestManager;
	public static DailyBonusManager DailyBonusManager;
	public static InventoryReportingManager InventoryReportingManager;
	public static Raffle Raffle;
	public static AppReview AppReview;
	public static RecruitmentManager RecruitmentManager;
	public static HospitalManager HospitalManager;
	public static ShopManager ShopManager;
	public static IAPManager IAP;
	public static LtoManager LtoManager;
	/// <summary>
	/// Counts live instances per prefab name. A prefab made through Create leaves the cache only
	/// after ReturnTaggedAsset has been called once for each of its instances.
	/// </summary>
	public static ResourceCache ResourceCache;
	public static SoundManager SoundManager;
	public static LoadingScreen LoadingScreen;
	public static PersistenceManager persistence;
	public static ExternalPersistence ExternalPersistence;
	public static UserIdentificationManager userIdManager;
	public static PlatformGamingNetworkManager PlatformGamingNetworkManager;
	public static GuildManager Guilds;
	public static ChatManager Chat;
	public static InboxManager Inbox;
	public static LocalNotifManager LocalNotifManager;

	/// <summary>
	/// Static, so it outlives scene changes. Setting it replaces the previous controller, and
	/// nothing here clears it.
	/// </summary>
	public static BaseScreenController currentScreen;

	/// <summary>
	/// The cameras, roots and sprites from here down are filled per scene. Nothing here clears them
	/// when a scene changes, so they keep whatever was last assigned.
	/// </summary>
	public static UICamera HUDCamera;
	public static UICamera DialogCamera;
	public static tk2dCamera GameboardCamera;
	public static tk2dCamera BlurCamera;
	public static tk2dCamera BoardUICamera;
	public static tk2dCamera Dialog2Camera;
	public static tk2dCamera Dialog3Camera;
	public static tk2dCamera ToasterCamera;
	public static tk2dCamera SpotlightCamera;
	public static tk2dCamera LoadingScreenCamera;
	public static tk2dCamera SlideOutCamera;
	public static tk2dCamera SlideOutMaskCamera;
	public static tk2dCamera TOPCamera;

	public static GameObject GameboardUIRoot;
	public static GameObject HUDUIRoot;
	public static GameObject OverlayUIRoot;
	public static tk2dSprite GameboardAlpha;
	public static tk2dSprite GameboardAdditive;
	public static tk2dSprite GameboardSpotlight;
}
