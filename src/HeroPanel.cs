using UnityEngine;

/// <summary>
/// One hero of the hero list: its chiclet with status banner, name and level; or, for a class not
/// owned yet, the greyed class with its name.
/// </summary>
public class HeroPanel : MonoBehaviour
{
	public GameObject ChicletRoot;
	public UILabel NameLabel;
	public UILabel LevelLabel;

	public string heroEntityId { get; protected set; }

	protected YourHeroesPopup parent;
	protected HeroChiclet chiclet;

	public void Init(string entityId, YourHeroesPopup parentPopup)
	{
		this.heroEntityId = entityId;
		this.parent = parentPopup;
		this.Refresh();
	}

	public void InitNotOwned(string entityTemplateId, YourHeroesPopup parentPopup)
	{
		this.heroEntityId = null;
		this.parent = parentPopup;
		this.MakeChiclet().InitWithTemplate(entityTemplateId, false, false, false);
		this.NameLabel.text = JB.GetEntityFriendlyName(entityTemplateId);
		this.LevelLabel.text = JB.Loc("hero_not_recruited");
	}

	public void Refresh()
	{
		EntityPersistentData hero = GameState.Player.Heroes[this.heroEntityId];
		this.MakeChiclet().Init(hero, false, true);
		this.NameLabel.text = hero.GetNameLabel();
		this.LevelLabel.text = hero.GetLevelLabel();
	}

	// A tap on an owned hero's panel opens its details, paging through the heroes shown.
	public void OnShowHeroDetails()
	{
		HeroDetailsPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<HeroDetailsPopup>("HeroDetailsPopup", true);
		popup.Init(this.heroEntityId, this.parent.GetDisplayedHeroes(), false);
	}

	protected HeroChiclet MakeChiclet()
	{
		if (this.chiclet == null)
		{
			GameObject go = ServiceLocator.ResourceCache.FetchPrefabFromDisk("HeroChiclet");
			this.ChicletRoot.AddChild(go);
			this.chiclet = go.GetComponent<HeroChiclet>();
			// As the chiclet prefab has them: no icon until one loads, a sprite on each layer.
			this.chiclet.Icon = null;
			this.chiclet.EvolveStars = new UISprite[0];
			foreach (GameObject layer in new[] { this.chiclet.DefaultBase, this.chiclet.BlueBanner, this.chiclet.RedBanner, this.chiclet.GreyBanner, this.chiclet.DefendIcon })
			{
				layer.AddComponent<UISprite>();
			}
		}
		return this.chiclet;
	}
}
