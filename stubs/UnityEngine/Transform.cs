// Stand-in for the Unity engine API: Transform (parent/children tree, local and world position, rotation, scale).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	// World position = parent position + localPosition scaled by the parent's world scale.
	// Rotations are kept (and composed along the tree) but do not move children.
	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition { get => localPos; set => localPos = value; }
		public Quaternion localRotation { get => localRot; set => localRot = value; }
		public Vector3 localScale { get => localScl; set => localScl = value; }
		public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }
		public Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);

		public Vector3 position
		{
			get => parentT == null ? localPos : parentT.TransformPoint(localPos);
			set => localPos = parentT == null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentT == null ? localRot : parentT.rotation * localRot;
			set => localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

		public Vector3 TransformPoint(Vector3 p) => position + Vector3.Scale(lossyScale, p);
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, d = p - position;
			return new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
		}
		static float Div(float a, float b) => b == 0f ? 0f : a / b;

		public void LookAt(Transform target) { if (target != null) LookAt(target.position); }
		public void LookAt(Vector3 worldPosition) { var d = worldPosition - position; if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d); }

		public Transform parent { get => parentT; set => SetParent(value, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentT) return;
			if (p != null && (p == this || p.IsChildOf(this)))
			{
				Debug.LogError("SetParent: cannot parent " + name + " under its own child " + p.name);
				return;
			}
			if (p != null && p.go.inScene != go.inScene)
			{
				Debug.LogError("SetParent: cannot mix prefab assets and scene objects (" + name + ")");
				return;
			}
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				var ps = p == null ? Vector3.one : p.lossyScale;
				localScl = new Vector3(ps.x == 0 ? ws.x : ws.x / ps.x, ps.y == 0 ? ws.y : ws.y / ps.y, ps.z == 0 ? ws.z : ws.z / ps.z);
			}
			Engine.RefreshTree(go);
		}

		public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
		public int childCount => children.Count;
		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here, whereas Unity
		/// throws its own exception for a child index out of bounds.
		/// </summary>
		public Transform GetChild(int index) => children[index];
		public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (t == p) return true; return false; }

		// Direct child by name, or a path of names "a/b/c"; inactive children count too.
		public Transform Find(string n)
		{
			var t = this;
			foreach (var seg in n.Split('/'))
			{
				if (seg.Length == 0) continue;
				t = t.children.FirstOrDefault(c => !c.destroyed && c.name == seg);
				if (t == null) return null;
			}
			return t;
		}

		// Enumerates a snapshot, so children may be destroyed or moved while iterating.
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
	}
}
