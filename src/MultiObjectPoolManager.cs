using System.Collections.Generic;
using UnityEngine;



/// <summary>
/// The Pool Manager manages all aspects of pooling.
/// </summary>
public class MultiObjectPoolManager : MonoBehaviour
{
	/// <summary>
	/// The master directory of multi-object pools. A single pool of pools.
	/// </summary>
	public Dictionary<string, MultiObjectPool> MultiObjectPools = new Dictionary<string, MultiObjectPool>();


	
	public MultiObjectPoolManager()
	{
		
	}
	

	/// <summary>
	/// Initial setup.
	/// </summary>
	public void init()
	{
		
	}

	/// <summary>
	/// Creates the pool.
	/// </summary>
	/// <returns>The new pool.</returns>
	/// <param name="poolName">Name of the pool.</param>
	public MultiObjectPool createPool(string poolName)
	{
		if(! MultiObjectPools.ContainsKey(poolName))
		{
			MultiObjectPools[poolName] = new MultiObjectPool();
			
		}
		return MultiObjectPools[poolName];
	}

	/// <summary>
	/// Clear this instance.
	/// </summary>
	public void Clear()
	{
		foreach(KeyValuePair<string, MultiObjectPool> pair in MultiObjectPools)
		{
			pair.Value.PurgeAvailable();
		}
		// Only available objects are purged; objects checked out of the pools are no longer
		// tracked here.
		MultiObjectPools = new Dictionary<string, MultiObjectPool>();
	}


	/// <summary>
	/// Gets the pool. Creates if it does not exist.
	/// </summary>
	/// <returns>The pool.</returns>
	/// <param name="poolName">Name of the pool.</param>
	public MultiObjectPool getPool(string poolName)
	{
		// Same behavior as createPool: an existing pool is returned, never replaced.
		if(! MultiObjectPools.ContainsKey(poolName))
		{
			MultiObjectPools[poolName] = new MultiObjectPool();
			
		}
		return MultiObjectPools[poolName];
	}

	/// <summary>
	/// Deletes the pool.
	/// </summary>
	/// <param name="poolName">Pool name.</param>
	public void deletePool(string poolName)
	{
		if(MultiObjectPools.ContainsKey(poolName))
		{
			MultiObjectPools[poolName].PurgeAvailable();
			MultiObjectPools[poolName] = null;
			MultiObjectPools.Remove(poolName);
		}
	}
}
