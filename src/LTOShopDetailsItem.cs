using UnityEngine;

/// <summary>
/// One line of a limited-time offer on the shop's shelf: the bundled item's icon and description.
/// </summary>
public class LTOShopDetailsItem : MonoBehaviour
{
	public UILabel DescriptionLabel;
	public GameObject IconContainer;

	public void Setup(LimitedTimeOfferComponent.LTOBundledItem item)
	{
		this.DescriptionLabel.text = item.Description;
		GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(item.EntityTemplateId, true);
		AssetComponent asset = template == null ? null : template.GetComponent<AssetComponent>();
		if (asset != null)
		{
			ServiceLocator.ResourceCache.Create(asset.Icon, this.IconContainer, go =>
			{
				if (go != null)
				{
					this.IconContainer.AddChild(go);
				}
			});
		}
	}
}
