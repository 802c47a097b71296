using Valteren.UI.View;

/// <summary>
/// How a shop item shows: the prefab of its shelf entry and the popup naming what a bought item
/// gave.
/// </summary>
public class ShopItemConfigurationComponent : BaseComponent
{
	public string prefab;
	public string resultsPopupPrefabName;
	public string animationSequencePrefabName;

	public OpenItemAnimationSequence GetAnimationSequence()
	{
		return ServiceLocator.ResourceCache.FetchPrefabFromDisk(this.animationSequencePrefabName).GetComponent<OpenItemAnimationSequence>();
	}
}
