// Stand-in for NGUI's UIGrid: lays its active children out in a column of cellHeight, sorted by
// onCustomSort when one is given.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public float cellHeight = 200f;
	public Comparison<Transform> onCustomSort;

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		Transform t = this.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform c = t.GetChild(i);
			if (c.gameObject.activeSelf) list.Add(c);
		}
		// A grid given onCustomSort sorts by it (as a Custom one does).
		if (this.onCustomSort != null) list.Sort(this.onCustomSort);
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
			list[i].localPosition = new Vector3(0f, -i * this.cellHeight, list[i].localPosition.z);
		}
	}
}
