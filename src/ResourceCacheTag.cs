/*
 * Hands its object back to the resource cache once, on Return or on destruction. BeingDestroyed
 * blocks repeats.
 */
using UnityEngine;


public class ResourceCacheTag : MonoBehaviour
{
	public string Tag;
	public bool BeingDestroyed;

	public void Return()
	{
		if (!BeingDestroyed)
		{
			BeingDestroyed = true;
			ServiceLocator.ResourceCache.ReturnTaggedAsset(this);
		}
	}

	private void OnDestroy()
	{
		Return();
	}
}
