using UnityEngine;

/// <summary>
/// Build-wide settings and switches. GameEnvironment and ExternalInterface fill the environment
/// values at start; the rest are fixed per build.
/// </summary>
public class GameConstants
{
	public static string ENVIRONMENT = "unknown";
	public static string APP_VERSION = "unknown";
	public static string RELEASE_VERSION = "unknown";
	public static string MANIFEST_VERSION = "unknown";

	/// <summary>
	/// The server the game talks to; the host's environment (BASE_SERVER_URL) overrides the
	/// default, which is a server on this machine.
	/// </summary>
	public static string BASE_SERVER_URL_OVERRIDE;
	public static string DEFAULT_SERVER_URL = "http://localhost:8600/";
	public static string SUPPORT_EMAIL = "support@localhost";
	public static string BASE_SERVER_URL
	{
		get { return string.IsNullOrEmpty(BASE_SERVER_URL_OVERRIDE) ? DEFAULT_SERVER_URL : BASE_SERVER_URL_OVERRIDE; }
	}
	public static string ASSET_URL
	{
		get { return BASE_SERVER_URL + "assets/"; }
	}

	public static bool isEditor = Application.isEditor;
	public static bool IS_KINDLE = false;
	public static bool IS_LOW_MEM_DEVICE = false;
	public static bool IS_STAGE_DEVICE = false;
	public static bool FIRST_SESSION = false;
	public static string deviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
	public static LanguageCode CurrentLanguage = LanguageCode.EN;

	public static bool LOG_ENABLED = true;
	public static int LOG_PUSH_LEVEL = GameLog.LOG_LEVEL_ERROR;
	public static bool ENABLE_SESSION_LOG = false;
	public static bool OBNOXIOUS_EDITOR_ERRORS = false;
	public static bool OOS_IN_EDITOR_ON_FATAL = false;
	public static bool BATTLE_LOG_ENABLED = false;
	public static bool BATTLE_LOG_VERBOSE_ENABLED = false;

	public static bool ENABLE_DEV_PANEL = false;
	public static bool ENABLE_FAST_CACHE = false;
	public static long FAST_CACHE_SIZE = 0;
	public static bool SIMULATE_NETWORK_DELAY = false;
	public static bool ENABLE_PREFERRED_STAFFING = true;
	public static bool ENABLE_PVP_GUIDE = true;
	public static bool IMMORTAL_KOMBAT = false;
	public static bool SUPPORT_SHIELD_LN = true;
	public static bool USE_DOUBLE_DOUBLE = false;

	public static int HUD_LAYER = 8;
	public static int UI_SIZE_MEDIUM = 96;
}
