/*
 * Keeps a queue of copies of one prototype, parented under a shared container that is set
 * inactive, and lends them out and takes them back. Init must run before use: it creates the
 * container on first use, raises MaxSize to at least MinSize and prefills MinSize copies. CheckOut
 * reuses a queued copy or instantiates one, tags it with a PrefabTagBehavior pointing back here
 * and counts it in OutCount. ReturnObject reverses this and uses the tag's Returned flag to ignore
 * repeat returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class PrefabObjectPool
{
	public const string POOL_BEHAVIOR_FAIL = "FAIL";
	public const string POOL_BEHAVIOR_WARN = "WARN";
	public const string POOL_BEHAVIOR_ALLOW = "ALLOW";
	public static GameObject PoolContainer;

	public UnityEngine.Object Prototype;
	public string PrototypeName;

	protected Queue<GameObject> Available;
	public int MaxSize = 150;
	public int MinSize = 10;
	public int OutCount { get; protected set; }
	public string PoolBehavior = "WARN";

	public void Init(bool tag = false) 
	{
		if (PoolContainer == null) 
		{
			PoolContainer = new GameObject();
			PoolContainer.name = "ObjectPool";
			PoolContainer.SetActive(false);
		}
		OutCount = 0;
		Available = new Queue<GameObject>();
		if (MaxSize < MinSize) {
			MaxSize = MinSize;
		}
		EnsureMinSize(tag);
		PrototypeName = Prototype.name;
	}

	public void EnsureMinSize(bool tag = false)
	{
		while(Available.Count < MinSize) 
		{
			GameObject instance = GenerateObject();
			Available.Enqueue(instance);
			if (tag) {
				TagObject(instance);
			}
		}
	}

	public void PurgeAvailable()
	{
		GameObject instance = null;
		while(Available.Count > 0) 
		{
			instance = Available.Dequeue();
			UnityEngine.Object.Destroy(instance);
		}
	}
	
	protected GameObject	GenerateObject() 
	{
		GameObject instance = (GameObject)UnityEngine.Object.Instantiate(Prototype);
		instance.transform.parent = PoolContainer.transform;
		return instance;
	}
	
	public void ReturnObject(GameObject obj)
	{
		ReturnObject(obj, true);
	}
	
	public void ReturnObject(GameObject obj, bool checkTag)
	{
		if (obj == null) 
		{
			return;
		}
		if (checkTag) {
			if (obj.GetComponent<PrefabTagBehavior>().Returned) {
				return;
			}
			obj.GetComponent<PrefabTagBehavior>().Returned = true;
		}
		
		// The test is strictly greater, so with MaxSize 150 a return is still queued at 150 queued
		// copies, letting the queue reach 151. OutCount drops either way.
		if (Available.Count > MaxSize) 
		{
			UnityEngine.Object.Destroy(obj);
		} 
		else 
		{
			// ScrubGameObject yields null once the container is gone, and the object then stops
			// being tracked.
			obj = ScrubGameObject(obj);
			if (obj != null) {
				Available.Enqueue(obj);
			}
		}
		OutCount--;
	}
	
	protected GameObject ScrubGameObject(GameObject obj)
	{
		if (obj == null || PoolContainer == null) 
		{
			return null;
		}
		obj.transform.parent = PoolContainer.transform;
		return obj;
	}
	
	/// <summary>
	/// Counts the copies this pool tracks: those queued plus those checked out.
	/// </summary>
	public int LiveCount
	{
		get { return Available.Count + OutCount; }
	}
	
	public bool OverCapacity 
	{
		get { return LiveCount > MaxSize; }
	}
	
	protected void PrepareForCheckout(GameObject go) 
	{
		PrepareForCheckout(go, true);
	}

	protected void PrepareForCheckout(GameObject go, bool tag) 
	{
		if (tag) {
			TagObject(go);
		}
		go.SetActive(true);
		go.hideFlags -= HideFlags.HideInHierarchy;
		go.hideFlags = HideFlags.DontSave;
		go.name = PrototypeName;
		go.ResetScale();
	}

	public void TagObject(GameObject go) {
		if (go.GetComponent<PrefabTagBehavior>() == null) {
			go.AddComponent<PrefabTagBehavior>();
		}
		go.GetComponent<PrefabTagBehavior>().Pool = this;
		go.GetComponent<PrefabTagBehavior>().Returned = false;
	}
	
	public GameObject CheckOut()
	{
		return CheckOut(true);
	}
	
	public GameObject CheckOut(bool tag) 
	{
		GameObject go = null;
		if (Available.Count > 0) 
		{
			go = Available.Dequeue();
		} 
		else 
		{
			bool allowed = true;
			// Under FAIL, with LiveCount above MaxSize, nothing is created and null is returned.
			// WARN and ALLOW both create a new copy.
			if (OverCapacity && PoolBehavior == POOL_BEHAVIOR_FAIL)
			{
				allowed = false;
			}
			if (allowed)
			{
				if (OverCapacity && PoolBehavior == POOL_BEHAVIOR_WARN)
				{
				}				
				go = GenerateObject();
			}
		}
		
		if (go) 
		{
			PrepareForCheckout(go, tag);
			OutCount++;
		}
		
		return go;
	}
}
