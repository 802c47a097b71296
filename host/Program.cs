// The engine's part: builds a scene from a scene file, adds its components, runs frames, and lets
// a person play from the terminal. Nothing in here knows the game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	private static string sceneDir;

	public static int Main(string[] args)
	{
		sceneDir = Path.Combine(AppContext.BaseDirectory, "Scenes");
		string scene = "Main";
		List<string[]> sends = new List<string[]>();
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--scene") scene = args[++i];
			else if (args[i] == "--send") { sends.Add(new[] { args[i + 1], args[i + 2], args[i + 3] }); i += 3; }
		}
		Application.LevelLoader = LoadScene;
		// The device keeps its settings in its own folder, read back at the next start.
		PlayerPrefs.FilePath = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		LoadScene(scene);
		// What a native host sends the engine once the scene is up, before its first frame.
		foreach (string[] send in sends)
		{
			Send(send[0], send[1], send[2]);
		}
		RunFrames(10);

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			string[] parts = line.Split(' ', 2);
			string rest = parts.Length > 1 ? parts[1].Trim() : "";
			try
			{
				switch (parts[0])
				{
				case "quit":
					Application.Quit();
					return 0;
				case "frames":
					RunFrames(int.Parse(rest));
					break;
				case "show":
					Show();
					break;
				case "tap":
					Tap(rest);
					RunFrames(5);
					break;
				case "type":
					int cut = rest.LastIndexOf(" | ");
					string path = cut < 0 ? rest.Split(' ')[0] : rest.Substring(0, cut);
					string text = cut < 0 ? rest.Substring(path.Length).Trim() : rest.Substring(cut + 3);
					Type(path, text);
					RunFrames(5);
					break;
				case "send":
					string[] s = rest.Split(' ', 3);
					Send(s[0], s[1], s.Length > 2 ? s[2] : null);
					RunFrames(5);
					break;
				default:
					Console.WriteLine("? commands: tap <path> | type <path> | <text> | frames <n> | show | send <object> <method> <arg> | quit");
					break;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("! " + e.GetType().Name + ": " + e.Message);
			}
		}
		Application.Quit();
		return 0;
	}

	private static void RunFrames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Step();
			// Lets replies from the network arrive between frames, as on a device.
			System.Threading.Thread.Sleep(5);
		}
	}

	/// <summary>
	/// Loads a scene (the engine has already cleared the last one): its objects are built, then
	/// woken in file order.
	/// </summary>
	private static void LoadScene(string name)
	{
		string file = Path.Combine(sceneDir, name + ".scene");
		if (!File.Exists(file))
		{
			Console.WriteLine("! no scene " + name);
			return;
		}
		List<GameObject> built = new List<GameObject>();
		foreach (string raw in File.ReadAllLines(file))
		{
			string entry = raw.Trim();
			if (entry.Length == 0 || entry.StartsWith("#")) continue;
			int colon = entry.LastIndexOf(':');
			string path = entry.Substring(0, colon).Trim();
			GameObject go = null;
			Transform parent = null;
			foreach (string part in path.Split('/'))
			{
				Transform found = parent == null ? Engine.Roots.Where(r => r.name == part).Select(r => r.transform).FirstOrDefault() : parent.Find(part);
				if (found == null)
				{
					go = new GameObject(part);
					go.SetActive(false);
					if (parent != null) go.transform.parent = parent;
					built.Add(go);
					found = go.transform;
				}
				parent = found;
			}
			go = parent.gameObject;
			foreach (string typeName in entry.Substring(colon + 1).Split(',').Select(t => t.Trim()).Where(t => t.Length > 0))
			{
				go.AddComponent(FindType(typeName));
			}
		}
		foreach (GameObject go in built)
		{
			go.SetActive(true);
		}
	}

	private static System.Type FindType(string name)
	{
		// The scripts' assemblies sit beside the host; load them before their types are asked for.
		foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
		{
			try { Assembly.LoadFrom(dll); } catch (BadImageFormatException) { }
		}
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			System.Type t = assembly.GetTypes().FirstOrDefault(x => x.FullName == name || x.Name == name);
			if (t != null) return t;
		}
		throw new ArgumentException("no component type " + name);
	}

	/// <summary>An active object by its path; "Name#2" is the second active child called Name.</summary>
	private static GameObject Find(string path)
	{
		GameObject go = path.Contains('#') ? null : GameObject.Find(path);
		IEnumerable<Transform> level = Engine.Roots.Select(r => r.transform);
		foreach (string part in path.Contains('#') ? path.Split('/') : new string[0])
		{
			int hash = part.LastIndexOf('#');
			string name = hash < 0 ? part : part.Substring(0, hash);
			int nth = hash < 0 ? 1 : int.Parse(part.Substring(hash + 1));
			go = level.Where(t => t.name == name && t.gameObject.activeInHierarchy).Skip(nth - 1).Select(t => t.gameObject).FirstOrDefault();
			if (go == null) break;
			level = go.transform.Cast<Transform>();
		}
		if (go == null) throw new ArgumentException("no active object " + path);
		return go;
	}

	/// <summary>
	/// A tap as the UI package hands it: every component of the object hears OnClick, unless a
	/// widget on it is disabled (its collider is off then).
	/// </summary>
	private static void Tap(string path)
	{
		GameObject go = Find(path);
		foreach (Component c in go.GetComponents<Component>())
		{
			if (c.GetType().GetProperty("isEnabled")?.GetValue(c) is false) return;
		}
		go.SendMessage("OnClick");
	}

	/// <summary>Text typed into an input field, then submitted.</summary>
	private static void Type(string path, string text)
	{
		GameObject go = Find(path);
		foreach (Component c in go.GetComponents<Component>())
		{
			PropertyInfo value = c.GetType().GetProperty("value");
			if (value != null && value.PropertyType == typeof(string) && value.CanWrite)
			{
				value.SetValue(c, text);
				MethodInfo submit = c.GetType().GetMethod("Submit", System.Type.EmptyTypes);
				if (submit != null) submit.Invoke(c, null);
				return;
			}
		}
		throw new ArgumentException(path + " takes no text");
	}

	private static void Send(string objectName, string method, string arg)
	{
		GameObject go = Find(objectName);
		if (arg == null) go.SendMessage(method);
		else go.SendMessage(method, bool.TryParse(arg, out bool flag) ? flag : arg);
	}

	/// <summary>
	/// The renderer's part: the active object tree, with what each widget would show.
	/// </summary>
	private static void Show()
	{
		foreach (GameObject root in Engine.Roots)
		{
			Show(root.transform, 0);
		}
	}

	private static readonly string[] shown = { "text", "spriteName", "value", "isEnabled" };

	private static void Show(Transform t, int depth)
	{
		if (!t.gameObject.activeSelf) return;
		List<string> facts = new List<string>();
		foreach (Component c in t.gameObject.GetComponents<Component>())
		{
			if (c is Transform) continue;
			foreach (string member in shown)
			{
				PropertyInfo p = c.GetType().GetProperty(member);
				object v = p != null ? p.GetValue(c) : c.GetType().GetField(member)?.GetValue(c);
				if (v != null && !(v is UnityEngine.Object)) facts.Add(member + "=" + (v is string ? "\"" + v + "\"" : v.ToString()));
			}
		}
		Console.WriteLine(new string(' ', depth * 2) + t.name + (facts.Count > 0 ? "  [" + string.Join(", ", facts) + "]" : ""));
		foreach (Transform child in t)
		{
			Show(child, depth + 1);
		}
	}
}
