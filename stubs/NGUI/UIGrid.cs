// Stand-in for NGUI's UIGrid: lays its children out in cells of cellWidth x cellHeight, sorted as
// its flags say.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Arrangement arrangement;
	public Sorting sorting;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public Comparison<Transform> onCustomSort;

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		Transform t = this.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform c = t.GetChild(i);
			if (!this.hideInactive || c.gameObject.activeSelf) list.Add(c);
		}
		// A grid given onCustomSort is a Custom one (the prefabs that set the flag are not here).
		Sorting s = this.sorting == Sorting.None && this.onCustomSort != null ? Sorting.Custom : this.sorting;
		if (s == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		else if (s == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else if (s == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		else if (s == Sorting.Custom && this.onCustomSort != null) list.Sort(this.onCustomSort);
		return list;
	}

	public Transform GetChild(int index)
	{
		List<Transform> list = this.GetChildList();
		return index < list.Count ? list[index] : null;
	}

	public void AddChild(Transform trans)
	{
		if (trans == null) return;
		trans.parent = this.transform;
		this.Reposition();
	}

	// As NGUI: the child leaves the layout (the caller destroys or reparents it).
	public bool RemoveChild(Transform t)
	{
		List<Transform> list = this.GetChildList();
		if (!list.Remove(t)) return false;
		this.Place(list);
		return true;
	}

	public virtual void Reposition()
	{
		this.Place(this.GetChildList());
	}

	private void Place(List<Transform> list)
	{
		for (int i = 0; i < list.Count; i++)
		{
			int line = this.maxPerLine > 0 ? i / this.maxPerLine : 0;
			int cell = this.maxPerLine > 0 ? i % this.maxPerLine : i;
			int x = this.arrangement == Arrangement.Horizontal ? cell : line;
			int y = this.arrangement == Arrangement.Horizontal ? line : cell;
			list[i].localPosition = new Vector3(x * this.cellWidth, -y * this.cellHeight, list[i].localPosition.z);
		}
	}
}
