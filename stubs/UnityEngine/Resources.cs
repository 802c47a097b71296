// Stand-in for the Unity engine API: Resources (text files, listed prefabs), assets, AssetBundle, Caching.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	// Resources.Load reads Engine.ResourcesPath:
	//   TextAsset:  <path>.txt (or .json .bytes .csv .xml), matched case-insensitively;
	//   GameObject: a prefab named in prefabs.txt, one "PrefabName: ComponentType1, ComponentType2" a line
	//               ('#' starts a comment; the name may be a full path or a last path segment).
	//               "PrefabName > Child/Path: Type, ... -> Method" puts components on a child (made
	//               if the root's fields didn't make it; one they made moves to that path), and "-> Method" wires the child's click, as
	//               the editor wires a button: OnClick on it sends Method to the prefab's root.
	//               Children named Field0, Field1, ... of an object fill that object's components'
	//               empty serialized array or list Field, in order, as the editor's slot lists do;
	//               "Prefab > Field[3]: Types" makes the three children Field0 to Field2.
	//               "-> Method" on a part with a UIToggle wires its onChange, on one with a UIInput its
	//               onSubmit; "onChange -> Method" among a UIInput part's types wires its onChange.
	//               "inactive" among the types saves the part switched off; a part whose
	//               only type is "empty" leaves its parent's serialized field of that name unset.
	//               "field=value" after the types gives the part's component that has that field (or
	//               widget property) its saved value: "a|b|c" on "Field[3]" one a slot; a component
	//               field's value is the path of the part it points to from the prefab's root.
	//               The prefab is an asset outside the scene; Instantiate makes live copies of it.
	/// <summary>
	/// A button click wired in the editor: OnClick sends Method to the prefab's root, Up levels above.
	/// On a toggle or an input it runs from the toggle's onChange or the input's onSubmit (onChange
	/// when Change is set) instead. A disabled button or an inactive object hears no tap.
	/// </summary>
	public class ClickRelay : MonoBehaviour
	{
		public string Method;
		public int Up;
		public bool Change;

		void Awake()
		{
			if (this.GetComponent<UIToggle>() is UIToggle toggle) EventDelegate.Add(toggle.onChange, this.Send);
			else if (this.GetComponent<UIInput>() is UIInput input) EventDelegate.Add(this.Change ? input.onChange : input.onSubmit, this.Send);
		}

		void OnClick()
		{
			UIButton button = this.GetComponent<UIButton>();
			if (!this.gameObject.activeInHierarchy || (button != null && !button.isEnabled)
				|| this.GetComponent<UIToggle>() != null || this.GetComponent<UIInput>() != null) return;
			this.Send();
		}

		void Send()
		{
			Transform target = this.transform;
			for (int i = 0; i < this.Up; i++) target = target.parent;
			// As the editor's wired delegate, it reaches the root's scripts even while the root is hidden.
			if (!target.gameObject.Call(this.Method, null)) Debug.LogError(target.name + " has no " + this.Method + " for its wired " + this.name);
		}
	}

	public static class Resources
	{
		static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml" };
		static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
		static readonly Dictionary<string, GameObject> prefabCache = new Dictionary<string, GameObject>();
		static Dictionary<string, string[]> prefabList;
		static string prefabListFile;
		static DateTime prefabListStamp;

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path) || systemTypeInstance == null) return null;
			path = path.Replace('\\', '/').Trim('/');
			var key = (path, systemTypeInstance);
			if (cache.TryGetValue(key, out var hit) && hit) return hit;
			var r = LoadUncached(path, systemTypeInstance);
			if (r != null) cache[key] = r;
			return r;
		}

		static Object LoadUncached(string path, Type type)
		{
			bool any = type == typeof(Object);
			if (any || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var prefab = LoadPrefab(path);
				if (prefab != null) return any || type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
				if (!any) return null;
			}
			if (any || type == typeof(TextAsset))
			{
				var file = FindFile(path);
				if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = LastSegment(path) };
			}
			return null;
		}

		static string LastSegment(string path) { int i = path.LastIndexOf('/'); return i < 0 ? path : path.Substring(i + 1); }

		// The text file for a resource path, matching each folder and file name case-insensitively.
		static string FindFile(string path)
		{
			var dir = Engine.ResourcesPath;
			var segs = path.Split('/');
			for (int i = 0; i < segs.Length - 1; i++)
			{
				if (!Directory.Exists(dir)) return null;
				var exact = Path.Combine(dir, segs[i]);
				dir = Directory.Exists(exact) ? exact
					: Directory.EnumerateDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), segs[i], StringComparison.OrdinalIgnoreCase));
				if (dir == null) return null;
			}
			if (!Directory.Exists(dir)) return null;
			var last = segs[segs.Length - 1];
			foreach (var ext in textExtensions)
			{
				var f = Path.Combine(dir, last + ext);
				if (File.Exists(f)) return f;
			}
			return Directory.EnumerateFiles(dir).FirstOrDefault(f =>
				string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase)
				&& textExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()));
		}

		static GameObject LoadPrefab(string path)
		{
			var list = PrefabList();
			string key = list.ContainsKey(path) ? path : list.ContainsKey(LastSegment(path)) ? LastSegment(path) : null;
			if (key == null) return null;
			if (prefabCache.TryGetValue(key, out var cached) && cached) return cached;
			var go = new GameObject(LastSegment(key), false);
			AddListed(go, go, key, list[key], 0);
			foreach (var child in list.Keys.Where(k => k.StartsWith(key + " > ")))
			{
				// "Field[3]" as the last part stands for the slots Field0, Field1 and Field2.
				var childPath = child.Substring(key.Length + 3);
				var range = System.Text.RegularExpressions.Regex.Match(childPath, @"^(.*)\[(\d+)\]$");
				for (int slot = 0; slot < (range.Success ? int.Parse(range.Groups[2].Value) : 1); slot++)
				{
					Transform t = go.transform;
					foreach (var part in (range.Success ? range.Groups[1].Value + slot : childPath).Split('/'))
					{
						Transform next = t.Find(part);
						// A part the root's fields made goes where the line puts it ("Root/Part").
						if (next == null && t != go.transform && (next = go.transform.Find(part)) != null) next.SetParent(t, false);
						if (next == null)
						{
							next = new GameObject(part, false).transform;
							next.SetParent(t, false);
						}
						t = next;
					}
					if (list[child].Length == 1 && list[child][0] == "empty")
					{
						foreach (var c in t.parent.GetComponents<Component>())
							Engine.UserFields(c.GetType()).FirstOrDefault(f => f.Name == t.name)?.SetValue(c, null);
						Engine.DestroyNow(t.gameObject, true);
					}
					else AddListed(go, t.gameObject, child, list[child], slot);
				}
			}
			foreach (var g in Engine.Subtree(go).ToArray())
				foreach (var c in g.GetComponents<Component>())
					FillSlots(c);
			return prefabCache[key] = go;
		}

		static void FillSlots(Component c)
		{
			foreach (var f in Engine.UserFields(c.GetType()))
			{
				var ft = f.FieldType;
				var element = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
				var current = element == null || !Engine.IsSerialized(f) ? null : f.GetValue(c) as System.Collections.IList;
				if (current == null || current.Count > 0 || !typeof(Object).IsAssignableFrom(element)) continue;
				var slots = new List<object>();
				for (Transform t; (t = c.transform.Find(f.Name + slots.Count)) != null; )
					slots.Add(element == typeof(GameObject) ? t.gameObject : (object)(t.GetComponent(element) ?? t.gameObject.Add(element, 0)));
				if (slots.Count == 0) continue;
				var filled = ft.IsArray ? Array.CreateInstance(element, slots.Count) : (System.Collections.IList)Activator.CreateInstance(ft);
				for (int i = 0; i < slots.Count; i++)
					if (ft.IsArray) ((Array)filled).SetValue(slots[i], i); else filled.Add(slots[i]);
				f.SetValue(c, filled);
			}
		}

		static void AddListed(GameObject root, GameObject go, string key, string[] typeNames, int slot)
		{
			foreach (var entry in typeNames)
			{
				int eq = entry.IndexOf('=');
				if (eq > 0)
				{
					// "field=value": the saved value of the part's field (or the stand-in widget's property of
					// that name); slot N takes the Nth of "a|b|c"; a component's value is its path from the root.
					string name = entry.Substring(0, eq).Trim();
					string[] values = entry.Substring(eq + 1).Split('|');
					string value = values[Math.Min(slot, values.Length - 1)].Trim();
					foreach (var c in go.GetComponents<Component>())
					{
						var f = c.GetType().GetField(name);
						var p = f == null ? c.GetType().GetProperty(name) : null;
						var ft = f?.FieldType ?? p?.PropertyType;
						if (ft == null) continue;
						// The blank part that the field was given goes.
						if (f?.GetValue(c) is Component made && made.transform.parent == go.transform && made.name == name) Engine.DestroyNow(made.gameObject, true);
						var v = typeof(Component).IsAssignableFrom(ft) ? root.transform.Find(value).GetComponent(ft) : Convert.ChangeType(value, ft, System.Globalization.CultureInfo.InvariantCulture);
						if (f != null) f.SetValue(c, v); else p.SetValue(c, v);
					}
					continue;
				}
				string typeName = entry;
				int arrow = entry.IndexOf("->");
				if (arrow >= 0)
				{
					var relay = (ClickRelay)go.Add(typeof(ClickRelay), 0);
					relay.Method = entry.Substring(arrow + 2).Trim();
					for (var up = go.transform; up != root.transform; up = up.parent) relay.Up++;
					typeName = entry.Substring(0, arrow).Trim();
					relay.Change = typeName == "onChange";
					if (typeName.Length == 0 || relay.Change) continue;
				}
				if (typeName == "inactive")
				{
					go.SetActive(false);
					continue;
				}
				var t = FindType(typeName);
				if (t == null) Debug.LogWarning("prefabs.txt: prefab '" + key + "' names unknown component type '" + typeName + "'");
				else if (go.GetComponent(t) == null) go.Add(t, 0);
			}
		}

		static Dictionary<string, string[]> PrefabList()
		{
			var file = Path.Combine(Engine.ResourcesPath, "prefabs.txt");
			var stamp = File.Exists(file) ? File.GetLastWriteTimeUtc(file) : DateTime.MinValue;
			if (prefabList != null && file == prefabListFile && stamp == prefabListStamp) return prefabList;
			prefabList = new Dictionary<string, string[]>();
			prefabListFile = file;
			prefabListStamp = stamp;
			prefabCache.Clear();
			if (stamp == DateTime.MinValue) return prefabList;
			foreach (var raw in File.ReadAllLines(file))
			{
				var line = raw;
				int hash = line.IndexOf('#');
				if (hash >= 0) line = line.Substring(0, hash);
				int colon = line.IndexOf(':');
				var name = (colon < 0 ? line : line.Substring(0, colon)).Trim().Trim('/');
				if (name.Length == 0) continue;
				prefabList[name] = colon < 0 ? new string[0]
					: line.Substring(colon + 1).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
			}
			return prefabList;
		}

		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

		// A component type by full or simple name, across the loaded assemblies (and those the program references).
		internal static Type FindType(string name)
		{
			if (typeCache.TryGetValue(name, out var t)) return t;
			t = Search(name);
			if (t == null && Assembly.GetEntryAssembly() is Assembly entry)
			{
				foreach (var an in entry.GetReferencedAssemblies()) { try { Assembly.Load(an); } catch (Exception) { } }
				t = Search(name);
			}
			return typeCache[name] = t;
		}

		static Type Search(string name)
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
				var t = types.FirstOrDefault(x => (x.FullName == name || x.Name == name) && typeof(Component).IsAssignableFrom(x));
				if (t != null) return t;
			}
			return null;
		}

		// Every object the stand-in knows: scene objects (inactive too) and loaded assets.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			var all = new List<Object>();
			void AddTree(GameObject g) { all.Add(g); all.AddRange(g.comps); }
			foreach (var g in Engine.sceneObjects.ToArray()) if (!g.destroyed) AddTree(g);
			foreach (var p in prefabCache.Values) if (p) foreach (var g in Engine.Subtree(p)) AddTree(g);
			all.AddRange(cache.Values.Where(o => o && !(o is GameObject) && !(o is Component)));
			return all.Where(o => o && type.IsInstanceOfType(o)).Distinct().ToArray();
		}

		internal static void ClearCache() { cache.Clear(); prefabCache.Clear(); prefabList = null; }
	}

	public class TextAsset : Object
	{
		byte[] data;
		public TextAsset() { data = new byte[0]; }
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { data = bytes ?? new byte[0]; }
		public string text
		{
			get
			{
				var s = Encoding.UTF8.GetString(data);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
		public override string ToString() => text;
	}

	// A bundle is UTF-8 text: a line "@@ name" starts an entry that runs to the next such line, and
	// LoadAsset(name) gives that entry as a TextAsset. Text with no "@@ " line is a single entry named
	// "__listing". Empty data is not a bundle (null).
	public class AssetBundle : Object
	{
		readonly Dictionary<string, string> entries = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		readonly List<Object> loaded = new List<Object>();

		AssetBundle() { }

		public static AssetBundle CreateFromFile(string path)
		{
			if (!File.Exists(path)) return null;
			return FromBytes(File.ReadAllBytes(path), Path.GetFileNameWithoutExtension(path));
		}

		internal static AssetBundle FromBytes(byte[] data, string name)
		{
			if (data == null || data.Length == 0) return null;
			var b = new AssetBundle { name = name };
			var text = Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
			if (!text.StartsWith("@@ ") && !text.Contains("\n@@ ")) { b.entries["__listing"] = text; return b; }
			string current = null; var sb = new StringBuilder();
			foreach (var line in text.Split('\n'))
			{
				if (line.StartsWith("@@ "))
				{
					if (current != null) b.entries[current] = sb.ToString().TrimEnd('\r', '\n');
					current = line.Substring(3).Trim(); sb.Clear();
				}
				else if (current != null) sb.Append(line).Append('\n');
			}
			if (current != null) b.entries[current] = sb.ToString().TrimEnd('\r', '\n');
			return b;
		}

		public Object LoadAsset(string name)
		{
			if (destroyed || name == null || !entries.TryGetValue(name, out var text)) return null;
			var asset = new TextAsset(text) { name = name };
			loaded.Add(asset);
			return asset;
		}
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (var o in loaded) o.destroyed = true;
			loaded.Clear();
			destroyed = true;
		}
	}

	public static class Caching
	{
		public static bool ready => true;
		public static bool IsVersionCached(string url, int version) => false;
	}

	public class Material : Object
	{
		internal Material() { }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;
		public int renderQueue { get; set; } = 2000;
	}
}
