using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Templates by tag, in load order.
/// </summary>
public class EntityTemplateIndex
{
	private Dictionary<string, List<GameObject>> byTag = new Dictionary<string, List<GameObject>>();

	public void Add(string tag, GameObject template)
	{
		if (!this.byTag.ContainsKey(tag))
		{
			this.byTag[tag] = new List<GameObject>();
		}
		this.byTag[tag].Add(template);
	}

	/// <summary>
	/// An unknown or null tag gives an empty list.
	/// </summary>
	public List<GameObject> GetEntitiesByTag(string tag)
	{
		List<GameObject> list;
		if (tag != null && this.byTag.TryGetValue(tag, out list))
		{
			return new List<GameObject>(list);
		}
		return new List<GameObject>();
	}
}
