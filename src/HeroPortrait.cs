/*
 * Loads the art through ResourceCache and, when it arrives, parents it under Picture at the origin
 * with unit scale, sets its widget depth and greys it out for a hero not owned.
 */
using UnityEngine;

/// <summary>
/// A hero's large picture: the profile art of its template (its icon when it has none) loaded
/// under Picture, drawn at Depth.
/// </summary>
public class HeroPortrait : MonoBehaviour
{
	public GameObject Picture;
	public UILabel NameLabel;

	public int Depth { get; set; }

	public void Init(EntityPersistentData hero, bool owned = true)
	{
		// The hero's own name must be set after this call, which first writes the template's
		// friendly name.
		this.InitWithStatsComp(ServiceLocator.EntityTemplates.getEntityTemplateByName(hero.EntityTemplateId).GetComponent<StatisticsComponent>(), owned);
		this.NameLabel.text = hero.GetNameLabel();
	}

	public void InitWithStatsComp(StatisticsComponent stats, bool owned = true)
	{
		AssetComponent asset = stats.GetComponent<AssetComponent>();
		this.NameLabel.text = JB.GetEntityFriendlyName(stats.EntityTemplateId);
		// Clears the previous art so that calling Init again does not stack pictures.
		this.Picture.DestroyAllChildren();
		string art = asset == null ? null : (string.IsNullOrEmpty(asset.Profile) ? asset.Icon : asset.Profile);
		ServiceLocator.ResourceCache.Create(art, this.Picture, go =>
		{
			// The art may fail to load, or the portrait may be destroyed before it arrives.
			if (go == null || this == null)
			{
				return;
			}
			this.Picture.AddChild(go);
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			UIWidget widget = go.GetComponent<UIWidget>();
			if (widget != null)
			{
				// Depth is read when the art arrives, not when Init runs.
				widget.depth = this.Depth;
				if (!owned)
				{
					widget.Grayscale();
				}
			}
		});
	}
}
