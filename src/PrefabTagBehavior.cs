/*
 * Marks a pooled object with its prefab name, owning pool and Returned flag. ApplyCopy copies all
 * three onto another object, adding the component when it is absent.
 */
using UnityEngine;


public class PrefabTagBehavior : MonoBehaviour
{
	public string PrefabName;
	public PrefabObjectPool Pool = null;
	public bool Returned = false;
	
	public PrefabTagBehavior ApplyCopy(GameObject go)
	{
		PrefabTagBehavior tag = go.GetComponent<PrefabTagBehavior>();
		if (tag == null) {
			tag = go.AddComponent<PrefabTagBehavior>();
		}
		tag.PrefabName = PrefabName;
		tag.Pool = Pool;
		tag.Returned = Returned;
		return tag;
	}
}
