// Stand-in for the Unity engine API: Application, PlayerPrefs, Debug, device info and input statics.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		// Engine-internal: the host builds the named scene when LoadLevel runs.
		public static Action<string> LevelLoader;

		public static bool isEditor => false;
		public static RuntimePlatform platform => Engine.Platform;
		public static int targetFrameRate { get; set; } = -1;

		public static string persistentDataPath
		{
			get
			{
				var p = Engine.PersistentDataPath ?? Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		// Done at the end of the current frame (or of the next Step when called between frames):
		// every root not kept by DontDestroyOnLoad is destroyed, then LevelLoader builds the new scene.
		public static void LoadLevel(string name) { Engine.pendingLevel = name; }

		public static void Quit()
		{
			Engine.SendToAll("OnApplicationQuit");
			PlayerPrefs.Save();
			Engine.QuitRequested = true;
		}

		public static void OpenURL(string url) { }

		internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
	}

	public static class Debug
	{
		[ThreadStatic] static bool inHandler;

		public static void Log(object message) => Write(LogType.Log, message, null);
		public static void LogWarning(object message) => Write(LogType.Warning, message, null);
		public static void LogError(object message) => Write(LogType.Error, message, null);
		public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", exception.ToString());

		static void Write(LogType type, object message, string stack, string full = null)
		{
			var text = message?.ToString() ?? "Null";
			switch (type)
			{
				case LogType.Log: Console.Out.WriteLine(text); break;
				case LogType.Warning: Console.Out.WriteLine("[Warning] " + text); break;
				default: Console.Error.WriteLine("[" + type + "] " + (full ?? text)); break;
			}
			if (inHandler) return;   // a handler that logs does not recurse
			inHandler = true;
			try { Application.RaiseLog(text, stack ?? Environment.StackTrace, type); }
			finally { inHandler = false; }
		}
	}

	// Values live in memory; with FilePath set (engine-internal), Save writes them there as JSON
	// and the first access after setting it reads them back.
	public static class PlayerPrefs
	{
		public static string FilePath;
		static Dictionary<string, object> values = new Dictionary<string, object>();
		static string loadedFrom;

		static Dictionary<string, object> Data
		{
			get
			{
				if (FilePath != null && FilePath != loadedFrom)
				{
					loadedFrom = FilePath;
					if (File.Exists(FilePath))
					{
						values = new Dictionary<string, object>();
						foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
							values[p.Name] = p.Value.Type == JTokenType.Integer ? (object)p.Value.Value<int>() : p.Value.ToString();
					}
				}
				return values;
			}
		}

		internal static void ResetMemory() { values.Clear(); loadedFrom = null; }

		public static int GetInt(string key, int defaultValue) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static void SetInt(string key, int value) { Data[key] = value; }
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static void SetString(string key, string value) { Data[key] = value ?? ""; }
		public static bool HasKey(string key) => Data.ContainsKey(key);
		public static void DeleteKey(string key) { Data.Remove(key); }
		public static void DeleteAll() { Data.Clear(); }
		public static void Save()
		{
			if (FilePath == null) return;
			var d = Data;
			var dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
			Directory.CreateDirectory(dir);
			var obj = new JObject();
			foreach (var kv in d)
				obj[kv.Key] = JToken.FromObject(kv.Value);
			File.WriteAllText(FilePath, obj.ToString(Formatting.Indented));
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		public static string deviceModel => "Stand-in Device";
		// One id a device folder (persistentDataPath), made at its first use.
		public static string deviceUniqueIdentifier
		{
			get
			{
				var file = Path.Combine(Application.persistentDataPath, "device-id");
				if (!File.Exists(file)) File.WriteAllText(file, "standin-" + Guid.NewGuid().ToString("N"));
				return File.ReadAllText(file).Trim();
			}
		}
		public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
	}

	public static class Profiler
	{
		public static bool enabled { get; set; }
		public static uint usedHeapSize => (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false));
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	// No keyboard or touch screen: nothing is ever pressed.
	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) => false;
	}

	public enum KeyCode { BackQuote = 96 }

	public static class GUI
	{
		public static bool Button(Rect position, string text) => false;
		public static void Label(Rect position, string text) { }
	}
}
