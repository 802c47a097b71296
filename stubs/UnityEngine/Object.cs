// Stand-in for the Unity engine API: UnityEngine.Object (destroyed-equals-null, Destroy, Instantiate, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { HideInHierarchy = 1, DontSave = 52 }

	public class Object
	{
		static int nextId;
		internal bool destroyed;
		internal bool destroyQueued;
		int id = ++nextId;
		string objName = "";

		public virtual string name { get => objName; set => objName = value; }
		public HideFlags hideFlags { get; set; }
		public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";
		public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
		public override int GetHashCode() => id;

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object x, Object y)
		{
			bool xn = x is null || x.destroyed, yn = y is null || y.destroyed;
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) => !(x == y);
		public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t)
		{
			if (obj is null || obj.destroyed || obj.destroyQueued) return;
			obj.destroyQueued = true;
			Engine.pendingDestroy.Add((obj, Time.time + Math.Max(0f, t)));
		}
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectsOfType(typeof(T)).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		// Scene objects on active GameObjects only (disabled behaviours included).
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (var go in Engine.sceneObjects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (var c in go.comps) if (type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static Object Instantiate(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go) return CloneScene(go, null);
			if (original is Component c) return CloneScene(c.gameObject, c);
			var copy = (Object)original.MemberwiseClone();
			copy.id = ++nextId;
			copy.destroyQueued = false;
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static Object CloneScene(GameObject source, Component wanted)
		{
			var map = new Dictionary<Object, Object>();
			var root = CloneTree(source, map);
			foreach (var pair in map) if (pair.Value is Component c && !(c is Transform)) RemapFields(c, map);
			root.name = source.name + "(Clone)";
			var st = source.transform;
			root.transform.localPosition = st.position;
			root.transform.localRotation = st.rotation;
			root.transform.localScale = st.localScale;
			Engine.Adopt(root);
			return wanted == null ? root : map[wanted];
		}

		// Builds the copy outside the scene, so no message reaches it before every field is remapped.
		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var dst = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, hideFlags = src.hideFlags };
			dst.activeSelfState = src.activeSelfState;
			map[src] = dst;
			map[src.transform] = dst.transform;
			var dt = dst.transform; var stf = src.transform;
			dt.localPosition = stf.localPosition; dt.localRotation = stf.localRotation; dt.localScale = stf.localScale;
			foreach (var c in src.comps)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)c.MemberwiseClone();
				copy.id = ++nextId;
				copy.destroyQueued = false;
				copy.go = dst;
				copy.ResetEngineState();
				FreshUnserialized(copy);
				dst.comps.Add(copy);
				map[c] = copy;
			}
			foreach (var child in stf.children.ToArray())
			{
				var cc = CloneTree(child.gameObject, map);
				cc.transform.SetParent(dt, false);
			}
			return dst;
		}

		// The engine copies only serialized fields: the game's other fields start as its class's own
		// initializers make them (the stand-in's widgets keep all their state, as if serialized).
		static void FreshUnserialized(Component copy)
		{
			Component fresh = null;
			foreach (var f in Engine.UserFields(copy.GetType()))
			{
				if (Engine.IsSerialized(f) || f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
				fresh = fresh ?? (Component)Activator.CreateInstance(copy.GetType(), true);
				f.SetValue(copy, f.GetValue(fresh));
			}
		}

		// Fields of the copy: references into the copied tree point to the copies; arrays, lists and
		// dictionaries get their own new container (with remapped entries) so the copies share none.
		static void RemapFields(Component c, Dictionary<Object, Object> map)
		{
			foreach (var f in Engine.UserFields(c.GetType()))
			{
				var v = f.GetValue(c);
				if (v == null || v is string) continue;
				var nv = RemapValue(v, map);
				if (!ReferenceEquals(nv, v)) f.SetValue(c, nv);
			}
		}

		static object RemapValue(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : v;
			var t = v.GetType();
			if (v is Array arr)
			{
				var copy = (Array)arr.Clone();
				// Only one-dimensional arrays of reference types get their entries remapped; any
				// other array is a plain copy of the original.
				if (!t.GetElementType().IsValueType && copy.Rank == 1)
					for (int i = 0; i < copy.Length; i++) { var e = copy.GetValue(i); if (e is Object eo && map.TryGetValue(eo, out var em)) copy.SetValue(em, i); }
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) list.Add(e is Object eo && map.TryGetValue(eo, out var em) ? em : e);
				return list;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				var dict = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in (IDictionary)v)
					dict[e.Key is Object k && map.TryGetValue(k, out var km) ? km : e.Key] = e.Value is Object eo && map.TryGetValue(eo, out var em) ? em : e.Value;
				return dict;
			}
			// Other values, such as instances of nested serializable classes or structs, come back
			// unchanged, so Object references inside them still point into the source tree, unlike
			// Unity, which remaps references to the copied hierarchy wherever they sit in
			// serialized data.
			return v;
		}
	}
}
