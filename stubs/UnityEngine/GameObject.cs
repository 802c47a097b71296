// Stand-in for the Unity engine API: GameObject (object tree node, components, activation, Find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool activeSelfState = true;
		internal bool inScene;      // false for prefab assets (and copies under construction)
		internal bool keepOnLoad;   // DontDestroyOnLoad

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			this.inScene = inScene;
			comps.Add(new Transform { go = this });
			if (inScene) Engine.sceneObjects.Add(this);
		}

		public GameObject gameObject => this;
		public Transform transform => (Transform)comps[0];
		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, whose setter throws for a tag that
		/// is not defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is stored as the layer here, unlike Unity, which logs an error and keeps the old
		/// layer for values outside 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf => activeSelfState;
		// activeSelf up the parent chain (what queries like GetComponentInChildren use; also works on prefab assets).
		internal bool ActiveChain => activeSelfState && (transform.parentT == null || transform.parentT.go.ActiveChain);
		public bool activeInHierarchy => inScene && !destroyed && ActiveChain;

		public void SetActive(bool value)
		{
			if (activeSelfState == value) return;
			activeSelfState = value;
			Engine.RefreshTree(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type componentType) => Add(componentType, 0);

		internal Component Add(Type t, int fillDepth)
		{
			if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericTypeDefinition)
			{
				Debug.LogError("AddComponent: cannot add " + (t?.FullName ?? "null") + " to " + name);
				return null;
			}
			if (t == typeof(Transform)) return transform;
			var c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			comps.Add(c);
			if (fillDepth < 3) Engine.FillSerializedFields(c, fillDepth);
			if (c is MonoBehaviour mb && inScene && !destroyed)
			{
				Engine.behaviours.Add(mb);
				Engine.Refresh(mb);
			}
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		// No constraint: the game asks for interfaces too.
		public T GetComponent<T>() => GetComponent(typeof(T)) is T t ? t : default;
		public Component GetComponent(string type)
		{
			foreach (var c in comps) if (!c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}
		public Component[] GetComponents(Type type) => comps.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		public T[] GetComponents<T>() => comps.Where(c => !c.destroyed).OfType<T>().ToArray();

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) { var a = GetComponentsInChildren<T>(includeInactive); return a.Length > 0 ? a[0] : default; }
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).OfType<T>().ToArray();
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var list = new List<Component>();
			Collect(this, type, includeInactive, list);
			return list.ToArray();
		}
		static void Collect(GameObject g, Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !g.ActiveChain) return;
			foreach (var c in g.comps) if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			foreach (var ch in g.transform.children.ToArray()) Collect(ch.go, type, includeInactive, list);
		}
		public T GetComponentInParent<T>() => GetComponentInParent(typeof(T)) is T t ? t : default;
		public Component GetComponentInParent(Type type)
		{
			for (var g = this; g != null; g = g.transform.parentT?.go)
				if (g.ActiveChain) { var c = g.GetComponent(type); if (c != null) return c; }
			return null;
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		// Calls the method on every MonoBehaviour of this object (disabled ones too, as Unity does).
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!(activeInHierarchy && Call(methodName, value)) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// Calls the method on every MonoBehaviour of this object, active or not; true if one had it.
		internal bool Call(string methodName, object value)
		{
			bool received = false;
			foreach (var c in comps.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed && Engine.CallWithArg(mb, methodName, value)) received = true;
			return received;
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			var parts = name.Split('/');
			bool fromRoot = name.StartsWith("/");
			var seg = parts.Where(p => p.Length > 0).ToArray();
			if (seg.Length == 0) return null;
			foreach (var go in Engine.sceneObjects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy || go.name != seg[0]) continue;
				if (fromRoot && go.transform.parentT != null) continue;
				var t = go.transform;
				for (int i = 1; i < seg.Length && t != null; i++)
					t = t.children.FirstOrDefault(ch => ch.name == seg[i] && ch.go.activeSelfState);
				if (t != null) return t.go;
			}
			return null;
		}
		/// <summary>
		/// A tag that is not defined gives an empty array here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) =>
			Engine.sceneObjects.Where(g => !g.destroyed && g.activeInHierarchy && g.tag == tag).ToArray();
	}
}
