using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A shop with one shelf (a panel with a grid) a category. A category's items are the shop
/// templates tagged "shop_" + category id; a shelf is filled when first opened (or when asked to
/// refresh). Shelves the prefab doesn't give are made here (named category id + "Shelf").
/// </summary>
public class BaseShopPopup : PopupBehavior, IShopPopup
{
	public string[] CategoryIds = { "Treasure", "Resources", "Gems" };
	public UIPanel[] Containers;
	public UILabel ShopTitle;
	public Dictionary<string, UIGrid> ScrollPanels = new Dictionary<string, UIGrid>();
	// Runs once when the popup has gone (e.g. the flyup after a purchase that closed the shop).
	public Action OnCleanup;

	protected TownHUD HUD;
	protected string _currentSelectedTab;
	protected HashSet<string> filledShelves = new HashSet<string>();

	public virtual string CurrentSelectedTab
	{
		get { return this._currentSelectedTab; }
		set
		{
			this._currentSelectedTab = value;
			this.OpenShelf(value, false);
		}
	}

	/// <summary>
	/// shopParams are the subclass's (the shop takes its source and source id for the stats).
	/// </summary>
	public virtual void Setup(TownHUD HUD, string spotlightId = "", string defaultShopCategoryId = "", params object[] shopParams)
	{
		this.HUD = HUD;
		if (string.IsNullOrEmpty(defaultShopCategoryId))
		{
			defaultShopCategoryId = this.CategoryIds[0];
		}
		// A shop opened on a category it doesn't list (the build popup's "Buildings") shows that one alone.
		if (this.GetShopCategoryIdx(defaultShopCategoryId) < 0)
		{
			this.CategoryIds = new[] { defaultShopCategoryId };
		}
		this.InitConfig();
		this.InitUI();
		this.Localize();
		this.CurrentSelectedTab = defaultShopCategoryId;
		ServiceLocator.UIManager.OnPopupReady(this);
	}

	protected virtual void InitConfig()
	{
	}

	protected virtual void InitUI()
	{
		UIPanel[] containers = new UIPanel[this.CategoryIds.Length];
		for (int i = 0; i < this.CategoryIds.Length; i++)
		{
			UIPanel panel = this.Containers != null && i < this.Containers.Length ? this.Containers[i] : null;
			if (panel == null)
			{
				panel = new GameObject(this.CategoryIds[i] + "Shelf").AddComponent<UIPanel>();
				this.gameObject.AddChild(panel.gameObject);
			}
			UIGrid grid = panel.GetComponentInChildren<UIGrid>(true);
			if (grid == null)
			{
				grid = new GameObject("Grid").AddComponent<UIGrid>();
				panel.gameObject.AddChild(grid.gameObject);
			}
			containers[i] = panel;
			this.ScrollPanels[this.CategoryIds[i]] = grid;
		}
		this.Containers = containers;
	}

	public virtual void Localize()
	{
	}

	public int GetShopCategoryIdx(string categoryId)
	{
		return Array.IndexOf(this.CategoryIds, categoryId);
	}

	/// <summary>
	/// Shows the category's shelf (only) and fills it if it is empty or refreshContent asks.
	/// </summary>
	protected virtual void OpenShelf(string categoryId, bool refreshContent = false)
	{
		int index = this.GetShopCategoryIdx(categoryId);
		for (int i = 0; i < this.Containers.Length; i++)
		{
			this.Containers[i].gameObject.SetActive(i == index);
		}
		if (index < 0 || (!refreshContent && this.filledShelves.Contains(categoryId)))
		{
			return;
		}
		UIGrid grid = this.ScrollPanels[categoryId];
		grid.gameObject.DestroyAllChildren();
		foreach (GameObject entry in this.GetCollectionEntries(categoryId))
		{
			if (entry != null)
			{
				grid.gameObject.AddChild(entry);
				entry.transform.localScale = Vector3.one;
			}
		}
		grid.Reposition();
		this.filledShelves.Add(categoryId);
	}

	public void RedrawCurrentTab()
	{
		this.OpenShelf(this.CurrentSelectedTab, true);
	}

	protected virtual List<GameObject> GetCollectionEntries(string categoryId)
	{
		List<GameObject> entries = new List<GameObject>();
		foreach (GameObject template in ServiceLocator.EntityTemplates.Index.GetEntitiesByTag("shop_" + categoryId))
		{
			entries.Add(this.GetItemEntry(template.GetComponent<JuiceboxGameObjectComponent>().EntityTemplateId));
		}
		return entries;
	}

	// The entry made from the prefab the template's ShopItemConfigurationComponent names (null without).
	protected virtual GameObject GetItemEntry(string EntityId)
	{
		GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(EntityId);
		ShopItemConfigurationComponent config = template == null ? null : template.GetComponent<ShopItemConfigurationComponent>();
		GameObject entry = config == null || config.prefab == null ? null : ServiceLocator.ResourceCache.FetchPrefabFromDisk(config.prefab);
		if (entry != null)
		{
			entry.GetComponent<IShopItemEntry>().Init(EntityId, this);
			entry.name = "Shop_" + EntityId;
		}
		return entry;
	}

	public virtual void HideTooltips()
	{
	}

	/// <summary>
	/// Short of a resource: the gem shop.
	/// </summary>
	public virtual void OnOutOfResource()
	{
		this.CurrentSelectedTab = "Gems";
	}

	private void Update()
	{
		this.OnUpdate();
	}

	protected virtual void OnUpdate()
	{
	}

	public override void Close()
	{
		this.PlayCloseAnim();
		base.Close();
	}

	public virtual void PlayCloseAnim()
	{
	}

	public override void Cleanup()
	{
		if (this.OnCleanup != null)
		{
			Action cleanup = this.OnCleanup;
			this.OnCleanup = null;
			cleanup();
		}
		base.Cleanup();
	}
}
