using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of prefab pools, one for each prefab path: Checkout hands out a spare instance of the
/// prefab (made from ResourceCache when none is spare), ReturnToPool gives it back.
/// </summary>
public class MultiObjectPool
{
	// Whether Checkout of a path with no pool makes one (with the default sizes).
	public bool AutoCreatePools = true;
	// Whether the instances made up front carry their pool tag already.
	public bool TagObjectsOnInit;

	private Dictionary<string, PrefabObjectPool> pools = new Dictionary<string, PrefabObjectPool>();

	public void AddPool(string prefabPath, int minSize, int maxSize)
	{
		if (this.pools.ContainsKey(prefabPath))
		{
			return;
		}
		GameObject prototype = ServiceLocator.ResourceCache.LoadPrefab(prefabPath);
		if (prototype == null)
		{
			GameLog.error("No prefab " + prefabPath + " to pool");
			return;
		}
		PrefabObjectPool pool = new PrefabObjectPool();
		pool.Prototype = prototype;
		pool.MinSize = minSize;
		pool.MaxSize = maxSize;
		pool.Init(this.TagObjectsOnInit);
		this.pools[prefabPath] = pool;
	}

	/// <summary>
	/// A live instance of the prefab, or null when it has no pool (and none may be made) or its pool
	/// is full and refuses more.
	/// </summary>
	public GameObject Checkout(string prefabPath)
	{
		PrefabObjectPool pool;
		if (!this.pools.TryGetValue(prefabPath, out pool))
		{
			if (!this.AutoCreatePools)
			{
				GameLog.error("No pool for " + prefabPath);
				return null;
			}
			this.AddPool(prefabPath, 1, 150);
			if (!this.pools.TryGetValue(prefabPath, out pool))
			{
				return null;
			}
		}
		return pool.CheckOut();
	}

	public void PurgeAvailable()
	{
		foreach (PrefabObjectPool pool in this.pools.Values)
		{
			pool.PurgeAvailable();
		}
	}
}
