// Stand-in for the Unity engine API: the frame loop (Engine, engine-internal, not Unity API) and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		// Clocks are summed in double so that long runs do not drift.
		internal static double now, fixedNow, realtime;
		internal static float delta;
		internal static int frames;
		internal static bool inFixedStep;
		static float scale = 1f, fixedDelta = 0.02f;

		public static float time => (float)(inFixedStep ? fixedNow : now);
		public static float deltaTime => inFixedStep ? fixedDelta : delta;
		public static float realtimeSinceStartup => (float)realtime;
		public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }
		public static float fixedDeltaTime { get => fixedDelta; set => fixedDelta = Math.Max(0.0001f, value); }

		internal static void Reset() { now = fixedNow = realtime = 0; delta = 0f; frames = 0; inFixedStep = false; scale = 1f; fixedDelta = 0.02f; }
	}

	// Engine-internal: what the real engine's player loop does. One Step() runs one frame.
	public static class Engine
	{
		public static float FixedStep = 1f / 30f;
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string PersistentDataPath;
		public static RuntimePlatform Platform = OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
			: OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
		public static bool QuitRequested { get; internal set; }

		internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		internal static string pendingLevel;

		// Root GameObjects of the scene, in creation order.
		public static IReadOnlyList<GameObject> Roots => sceneObjects.Where(g => !g.destroyed && g.transform.parentT == null).ToList();
		internal static int RootIndex(GameObject g) => sceneObjects.Where(x => x.transform.parentT == null).ToList().IndexOf(g);

		public static void Step()
		{
			Time.frames++;
			// Every frame advances game time by exactly FixedStep (1/30 s by default) times
			// timeScale. Unity instead measures deltaTime from the wall clock.
			Time.delta = FixedStep * Time.timeScale;
			Time.now += (double)FixedStep * Time.timeScale;
			// realtimeSinceStartup here grows by FixedStep each Step, not by elapsed real time as
			// in Unity.
			Time.realtime += (double)FixedStep;

			RunStarts();
			// Zero or more fixed steps catch the fixed clock up with the frame clock.
			for (int n = 0; n < 10 && Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-6; n++)
			{
				Time.fixedNow += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				try
				{
					CallAll("FixedUpdate");
					ResumeWhere(c => c.waitFor is WaitForFixedUpdate);
				}
				finally { Time.inFixedStep = false; }
			}
			if (Time.fixedNow + Time.fixedDeltaTime <= Time.now) Time.fixedNow = Time.now;

			RunStarts();
			CallAll("Update");
			ResumeWhere(c => Time.frames > c.yieldFrame && Ready(c));
			RunInvokes();
			RunStarts();
			CallAll("LateUpdate");
			ResumeWhere(c => c.waitFor is WaitForEndOfFrame);
			RunDestroys();
			if (pendingLevel != null) LoadPendingLevel();
		}

		// Destroys every object and clears the clock, PlayerPrefs memory and loaded resources (for tests).
		public static void Reset()
		{
			foreach (var g in sceneObjects.Where(g => g.transform.parentT == null).ToArray()) DestroyNow(g);
			sceneObjects.Clear(); behaviours.Clear(); pendingDestroy.Clear(); coroutines.Clear(); invokes.Clear();
			pendingLevel = null;
			QuitRequested = false;
			Time.Reset();
			PlayerPrefs.ResetMemory();
			Resources.ClearCache();
		}

		// ---- messages ----

		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

		// The most-derived declaration along the class chain, private ones included.
		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			if (methodCache.TryGetValue(key, out var m)) return m;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount && !x.IsGenericMethodDefinition);
			return methodCache[key] = m;
		}

		internal static bool Call(MonoBehaviour mb, string name) => Invoke(mb, FindMethod(mb.GetType(), name, 0), null);

		internal static bool CallWithArg(MonoBehaviour mb, string name, object arg)
		{
			var m = FindMethod(mb.GetType(), name, 1);
			if (m != null && (arg == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
				return Invoke(mb, m, new[] { arg });
			// A method whose one parameter is optional takes its default (as a button's OnStartPurchase(skipConfirm = false)).
			if (arg == null && m != null && m.GetParameters()[0].HasDefaultValue && FindMethod(mb.GetType(), name, 0) == null)
				return Invoke(mb, m, new[] { m.GetParameters()[0].DefaultValue });
			return Invoke(mb, FindMethod(mb.GetType(), name, 0), null);
		}

		// Exceptions from game code are logged and the loop goes on, as in Unity.
		static bool Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			if (m == null) return false;
			try
			{
				var r = m.Invoke(mb, args);
				if (r is IEnumerator it && !mb.destroyed && mb.go.activeInHierarchy) StartCoroutine(mb, it, m.Name);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			return true;
		}

		static void CallAll(string message)
		{
			foreach (var mb in behaviours.ToArray())
				if (mb.started && mb.onEnableSent && !mb.destroyed && FindMethod(mb.GetType(), message, 0) != null) Call(mb, message);
		}

		static void RunStarts()
		{
			foreach (var mb in behaviours.ToArray())
				if (!mb.started && mb.onEnableSent && !mb.destroyed) { mb.started = true; Call(mb, "Start"); }
		}

		// Brings one behaviour's Awake/OnEnable/OnDisable up to date with its object's activity and its enabled flag.
		internal static void Refresh(MonoBehaviour mb)
		{
			if (mb.destroyed || mb.go == null || !mb.go.inScene) return;
			if (!mb.awoken && mb.go.activeInHierarchy)
			{
				mb.awoken = true;
				Call(mb, "Awake");
				if (mb.destroyed) return;
			}
			bool active = mb.go.activeInHierarchy;
			bool on = mb.awoken && active && mb.enabled;
			if (on && !mb.onEnableSent) { mb.onEnableSent = true; Call(mb, "OnEnable"); }
			else if (!on && mb.onEnableSent) { mb.onEnableSent = false; Call(mb, "OnDisable"); }
			if (!active) StopCoroutines(c => ReferenceEquals(c.owner, mb));
		}

		internal static void RefreshTree(GameObject root)
		{
			if (!root.inScene) return;
			foreach (var g in Subtree(root).ToArray())
				foreach (var c in g.comps.ToArray())
					if (c is MonoBehaviour mb) Refresh(mb);
		}

		internal static IEnumerable<GameObject> Subtree(GameObject root)
		{
			yield return root;
			foreach (var ch in root.transform.children.ToArray())
				foreach (var g in Subtree(ch.go)) yield return g;
		}

		// Puts a tree built outside the scene (an Instantiate copy) into the scene, then wakes it.
		internal static void Adopt(GameObject root)
		{
			var nodes = Subtree(root).ToList();
			foreach (var g in nodes)
			{
				g.inScene = true;
				sceneObjects.Add(g);
				foreach (var c in g.comps) if (c is MonoBehaviour mb) behaviours.Add(mb);
			}
			RefreshTree(root);
		}

		// ---- destruction ----

		static void RunDestroys()
		{
			for (int round = 0; round < 100; round++)
			{
				var due = pendingDestroy.Where(p => p.at <= Time.time).ToList();
				if (due.Count == 0) return;
				pendingDestroy.RemoveAll(p => p.at <= Time.time);
				foreach (var p in due) DestroyNow(p.obj);
			}
		}

		internal static void DestroyNow(Object obj, bool allowAssets = false)
		{
			if (obj is null || obj.destroyed) return;
			var go = obj as GameObject ?? (obj as Component)?.go;
			if (go != null && !go.inScene && !allowAssets)
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss (" + go.name + ")");
				return;
			}
			if (obj is GameObject g)
			{
				var nodes = Subtree(g).ToList();
				var mbs = nodes.SelectMany(n => n.comps).OfType<MonoBehaviour>().ToList();
				foreach (var mb in mbs) if (mb.onEnableSent && !mb.destroyed) { mb.onEnableSent = false; Call(mb, "OnDisable"); }
				foreach (var mb in mbs) if (mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
				g.transform.parentT?.children.Remove(g.transform);
				g.transform.parentT = null;
				foreach (var n in nodes)
				{
					foreach (var c in n.comps) Forget(c);
					sceneObjects.RemoveAll(x => ReferenceEquals(x, n));
					n.destroyed = true;
				}
			}
			else if (obj is Transform)
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the GameObject instead.");
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					if (mb.onEnableSent) { mb.onEnableSent = false; Call(mb, "OnDisable"); }
					if (mb.awoken) Call(mb, "OnDestroy");
				}
				c.go?.comps.Remove(c);
				Forget(c);
			}
			else obj.destroyed = true;
		}

		// Destroyed objects compare equal to each other, so engine lists match by reference.
		static void Forget(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				behaviours.RemoveAll(x => ReferenceEquals(x, mb));
				StopCoroutines(x => ReferenceEquals(x.owner, mb));
				foreach (var i in invokes) if (ReferenceEquals(i.owner, mb)) i.cancelled = true;
			}
			c.destroyed = true;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (owner.destroyed || owner.go == null || !owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine, method = method };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);   // runs synchronously up to the first yield, as Unity does
			return co;
		}

		internal static void StopCoroutines(Predicate<Coroutine> which)
		{
			foreach (var c in coroutines) if (!c.done && which(c)) c.done = true;
		}

		static bool Ready(Coroutine c)
		{
			switch (c.waitFor)
			{
				case WaitForSeconds w: return Time.time >= c.resumeAt;
				case WaitForEndOfFrame _: case WaitForFixedUpdate _: return false;
				case WWW w: return w.isDone;
				case Coroutine other: return other.done;
				default: return true;
			}
		}

		static void ResumeWhere(Func<Coroutine, bool> ready)
		{
			foreach (var c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
				if (ready(c)) Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				var it = co.stack.Peek();
				bool more;
				try { more = it.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.done = true; return; }
				if (co.done) return;
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { co.done = true; return; }
					continue;   // the enclosing routine goes on at once
				}
				var y = it.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.waitFor = y;
				co.yieldFrame = Time.frames;
				if (y is WaitForSeconds ws) co.resumeAt = Time.time + ws.seconds;
				return;
			}
		}

		// ---- Invoke / InvokeRepeating ----

		internal sealed class InvokeEntry
		{
			public MonoBehaviour owner; public string method; public float due, rate; public bool cancelled;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
		{
			if (FindMethod(owner.GetType(), method, 0) == null)
			{
				Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
				return;
			}
			invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + Math.Max(0f, delay), rate = rate });
		}

		static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (i.cancelled || Time.time < i.due) continue;
				if (i.owner.destroyed) { i.cancelled = true; continue; }
				if (i.rate > 0f) i.due += i.rate; else i.cancelled = true;
				Call(i.owner, i.method);
			}
			invokes.RemoveAll(i => i.cancelled);
		}

		// ---- serialized-field filling (what a wired prefab would hand the code) ----

		static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

		// Instance fields declared below the engine base classes.
		internal static IEnumerable<FieldInfo> UserFields(Type type)
		{
			for (var t = type; t != null && Array.IndexOf(engineBases, t) < 0 && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					yield return f;
		}

		internal static bool IsSerialized(FieldInfo f) =>
			!f.IsInitOnly && (f.IsPublic ? !f.IsDefined(typeof(NonSerializedAttribute)) : f.IsDefined(typeof(SerializeField)));

		internal static void FillSerializedFields(Component c, int depth)
		{
			foreach (var f in UserFields(c.GetType()).ToArray())
			{
				var ft = f.FieldType;
				// An array or list of objects that the prefab left empty comes as an empty one.
				var element = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
				if (element != null && typeof(Object).IsAssignableFrom(element) && IsSerialized(f) && f.GetValue(c) is null)
				{
					f.SetValue(c, ft.IsArray ? (object)Array.CreateInstance(element, 0) : Activator.CreateInstance(ft));
					continue;
				}
				bool isGo = ft == typeof(GameObject);
				bool isComp = typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !ft.ContainsGenericParameters && Array.IndexOf(engineBases, ft) < 0;
				if ((!isGo && !isComp) || !IsSerialized(f) || !(f.GetValue(c) is null)) continue;
				// Unity leaves an unassigned serialized GameObject or component field null. This
				// stub instead gives the field a new child object named after it, nesting at most
				// three levels.
				var child = new GameObject(f.Name, c.go.inScene);
				child.transform.SetParent(c.go.transform, false);
				object value = isGo ? child : ft == typeof(Transform) ? child.transform : (object)child.Add(ft, depth + 1);
				f.SetValue(c, value);
			}
		}

		// ---- scene loading ----

		static void LoadPendingLevel()
		{
			var level = pendingLevel;
			pendingLevel = null;
			foreach (var g in Roots.ToArray())
				if (!g.keepOnLoad && (g.hideFlags & HideFlags.DontSave) == 0) DestroyNow(g);
			RunDestroys();
			Application.LevelLoader?.Invoke(level);
		}

		internal static void SendToAll(string message)
		{
			foreach (var mb in behaviours.ToArray()) if (!mb.destroyed && mb.awoken) Call(mb, message);
		}
	}
}
