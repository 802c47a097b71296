using UnityEngine;
using System;
using System.Runtime.InteropServices;

public class GameEnvironment {

	public static string ENVIRONMENT = "unknown";
	public static string APP_VERSION = "unknown";
	public static string BUILT_ON = "unknown";
	public static string BUILD_VARIANT = "none";
	public static string TEXTURE_VARIANT;

	/*
	Traffic Species Pattern for Dragon Age Chronicles:

	kingdom: target user base
	phylum: which interaction (Combat vs. Town)
	class: in-game section
	order: where it was
	family: what happened
	genus: to what, or how many

	Common configurations for Combat indications:
		"combat", "start", "ftue1"
		"combat", "progress", "ftue1_progress_#"
		"combat", "win", "ftue1"

	Common configurations for Town indications:
		"narrative", "town", "view_rift_nodes"
		"building", "build", "magic_portal"
		"building", "boost", "magic_portal"
		"modularUI", "open", "town_r5_panel_cards"
		"building", "upgrade", "magic_portal", "level_1"
		"building", "build", "assault_sandbox"
	 */
	public static string TrafficKingdom;
	public static string TrafficPhylum;
	public static string TrafficClass;
	public static string TrafficOrder;

	public static void Load(Callback cb) {

		//Read File
		TextAsset ta = Resources.Load<TextAsset>("Data/environment");
		string content = ta.text;

		//Parse File
		string[] lines = content.Split('\n');
		// Each line is split on '=' and must give exactly two pieces, so a value containing '=' is
		// skipped and its default ("unknown" or "none") is kept.
		for(var i = 0; i < lines.Length; i++) {
			string[] pieces = lines[i].Split('=');
			if(pieces.Length == 2) {
				string key = pieces[0].Trim();
				string val = pieces[1].Trim();
				// Unrecognised keys are ignored, and a key that appears twice ends up with the
				// later value.
				switch(key) {
				case "environment":
					ENVIRONMENT = val;
					break;
				case "version":
					APP_VERSION = val;
					break;
				case "builtOn":
					BUILT_ON = val;
					break;
				case "buildVariant":
					BUILD_VARIANT = val;
					break;
				case "textureVariant":
					TEXTURE_VARIANT = val;
					break;
				case "releaseVersion":
					GameConstants.RELEASE_VERSION = val;
					break;
				}
			}
		}

		// Simple check if we're running a prod build and have set a target
		// environment in PlayerPrefs (ex. DEVICE_ENVIRONMENT_ID = dev if we want to force
		// DEV in a build in the wild).
		if (
			ENVIRONMENT == "prod" && 
			PlayerPrefs.GetString("DEVICE_ENVIRONMENT_ID") != "prod" &&
			PlayerPrefs.GetString("DEVICE_ENVIRONMENT_ID") != string.Empty
		)
		{
			// The override applies only to a prod build and only when DEVICE_ENVIRONMENT_ID is set
			// to something other than prod or empty; dev builds always keep the file's
			// environment.
			GameLog.warn("ENVIRONMENT OVERRIDE TRIGGERED!!!!!");
			ENVIRONMENT = PlayerPrefs.GetString("DEVICE_ENVIRONMENT_ID");
		}

		GameLog.info("Environment Loaded");
		GameLog.warnSample("App Version: " + APP_VERSION);
		GameLog.warnSample("Environment: " + ENVIRONMENT);
		GameLog.warnSample("Built On: " + BUILT_ON);
		GameLog.warnSample("BUILD VARIANT: " + BUILD_VARIANT);

		// The environment is copied into GameConstants after the override, so code reading
		// GameConstants sees the overridden value.
		GameConstants.APP_VERSION = APP_VERSION;
		GameConstants.ENVIRONMENT = ENVIRONMENT;

		if(BUILD_VARIANT == "Amazon") {
			GameConstants.IS_KINDLE = true;
		}
		else {
			GameConstants.IS_KINDLE = false;

		}

		// The external interface is created only once and reused if Load runs again.
		if(ServiceLocator.ExternalInterface == null) {
			ServiceLocator.ExternalInterface = ExternalInterface.Init();
		}

		ServiceLocator.ExternalInterface.LoadEnvironment(cb);
	}

	[DllImport ("__Internal", EntryPoint = "HWUtils_getFreeMemory")]
	private static extern int HWUtils_getFreeMemory();
	
	[DllImport ("__Internal", EntryPoint = "HWUtils_getUsedMemory")]
	private static extern int HWUtils_getUsedMemory();
	
	public static float GetUsedMemory()
	{
		// The managed GC total and the profiler heap size are added and divided by 1048576 to give
		// whole megabytes, e.g. 3145728 bytes gives 3; the int cast truncates before the division.
		return (int)(System.GC.GetTotalMemory(false) + Profiler.usedHeapSize) / 1048576;
	}
	public static int CurrentMemoryUsed { 
		get {
			return (int)GetUsedMemory();
		}
	}


}
