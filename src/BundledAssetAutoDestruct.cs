using UnityEngine;

/// <summary>
/// Hands a loaded asset back to the resource cache when it goes, unless AutoEject was turned off
/// (a copy of the asset must not hand it back twice).
/// </summary>
public class BundledAssetAutoDestruct : MonoBehaviour
{
	public bool AutoEject = true;

	private void OnDestroy()
	{
		ResourceCacheTag tag = this.GetComponent<ResourceCacheTag>();
		if (this.AutoEject && tag != null)
		{
			tag.Return();
		}
	}
}
