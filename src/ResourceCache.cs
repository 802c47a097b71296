using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads prefabs by name and keeps each one while instances made from it (tagged with a
/// ResourceCacheTag) are alive. Found as ServiceLocator.ResourceCache.
/// </summary>
public class ResourceCache
{
	private readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
	private readonly Dictionary<string, int> liveCounts = new Dictionary<string, int>();

	/// <summary>
	/// A new instance of the named prefab (null when there is none), for the caller to place.
	/// </summary>
	public GameObject FetchPrefabFromDisk(string name)
	{
		GameObject prefab = this.LoadPrefab(name);
		if (prefab == null)
		{
			return null;
		}
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		go.name = prefab.name;
		return go;
	}

	public GameObject LoadPrefab(string name)
	{
		GameObject prefab;
		if (!prefabs.TryGetValue(name, out prefab) || prefab == null)
		{
			// "bundle:asset" names an asset of a bundle; the bundles' assets are all in Resources.
			prefab = Resources.Load<GameObject>(name.Substring(name.LastIndexOf(':') + 1));
			if (prefab != null)
			{
				prefabs[name] = prefab;
			}
		}
		return prefab;
	}

	/// <summary>
	/// Makes an instance of the named prefab for parent and hands it to callback (null when there
	/// is no such prefab, or when parent is gone). Loading is immediate here, async or not.
	/// </summary>
	public void Create(string name, GameObject parent, Action<GameObject> callback, bool async = true)
	{
		GameObject prefab = string.IsNullOrEmpty(name) ? null : this.LoadPrefab(name);
		GameObject go = null;
		if (prefab != null && parent != null)
		{
			go = (GameObject)UnityEngine.Object.Instantiate(prefab);
			go.name = prefab.name;
			go.AddComponent<ResourceCacheTag>().Tag = name;
			int count;
			liveCounts.TryGetValue(name, out count);
			liveCounts[name] = count + 1;
		}
		if (callback != null)
		{
			callback(go);
		}
	}

	// The shop's form (a load priority and a keep-cached flag, which don't matter when loading is immediate).
	public void Create(string name, int priority, GameObject parent, bool async, bool keep, Action<GameObject> callback)
	{
		this.Create(name, parent, callback, async);
	}

	public int LiveCount(string name)
	{
		int count;
		liveCounts.TryGetValue(name, out count);
		return count;
	}

	/// <summary>
	/// An instance went: when none made from the prefab is left, the prefab is released.
	/// </summary>
	public void ReturnTaggedAsset(ResourceCacheTag tag)
	{
		int count;
		if (tag.Tag == null || !liveCounts.TryGetValue(tag.Tag, out count))
		{
			return;
		}
		if (count <= 1)
		{
			liveCounts.Remove(tag.Tag);
			prefabs.Remove(tag.Tag);
		}
		else
		{
			liveCounts[tag.Tag] = count - 1;
		}
	}
}
