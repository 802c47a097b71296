/*
 * The main tabbed shop popup. Setup requires shopParams to hold exactly a source and a source id,
 * which are exposed through IShopPopup. InitConfig loads the available in-app purchases before
 * entries are built. The "Gems" tab lists non-hidden IAP entries. "Treasure" puts a limited-time
 * offer card first when one can be bought, and "Resources" lists "Special" entries ahead of its
 * own. Other categories use the base lists. About once a second OnUpdate refreshes the resource
 * labels and fill bars. Tab toggles, ActiveTabs and CategoryIds are matched by index, so they must
 * be in the same order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopPopup : BaseShopPopup, IShopPopup
{
    /// <summary>
    /// Seconds between refreshes of the resource labels.
    /// </summary>
    protected const float PING_TIMEOUT = 1f;

    public UISprite[] ActiveTabs;
    public UILabel Gems;
    public UILabel Food;
    public UILabel Coins;
    public UILabel Archons;
    
    public UIToggle[] Tabs;
    public UILabel[] TabLabels;
    public UILabel TitleLabel;
    public UIProgressBar MaterialBar;
    public UIProgressBar CoinBar;
    public UIProgressBar FoodBar;

    protected bool tweenComplete = false;
    protected float TimerCounter;
    
    [NonSerialized] // Don't serialize; don't want Unity loading a default.
    public string source = null;

    public string sourceId = null;

    /// <summary>
    /// Explicit interface members give read-only access to the public fields through IShopPopup.
    /// </summary>
    string IShopPopup.source { get { return source; } }
    string IShopPopup.sourceId { get { return sourceId; } }

    protected List<InAppPurchaseComponent> iaps;

    public override string CurrentSelectedTab
    {
        get 
        { 
            return this._currentSelectedTab;
        }
        set
        { 
            // Setting the same tab again does nothing. Otherwise the tab's index is looked up and
            // its toggle is switched on when ActiveTabs is long enough. The shelf for the tab is
            // then opened.
            if(this._currentSelectedTab != value)
            {
                this._currentSelectedTab = value;
                int currentTab = this.GetShopCategoryIdx(this._currentSelectedTab);
                if(this.ActiveTabs != null && this.ActiveTabs.Length > currentTab)
                {
                    for(int i = 0; i < this.Containers.Length; ++i)
                    {
                        if(i == currentTab)
                        {
                            this.Tabs[currentTab].Set(true, true, true);
                        }
                    }
                }

                this.OpenShelf(this._currentSelectedTab, false);
            }

        }
    }

    public override void Localize()
    {
        TitleLabel.text = JB.Loc("shop_title");

        for(int i = 0; i < TabLabels.Length; ++i)
        {
            // Each label's current text is used as the key suffix, so a label reading "Gems"
            // becomes the text for "shop_tab_Gems".
            TabLabels[i].text = JB.Loc("shop_tab_" + TabLabels[i].text);
        }
    }

    public override void Setup(TownHUD HUD, string spotlightId = "", string defaultShopCategoryId = "Treasure", object[] shopParams = null)
    {
        base.Setup(HUD, spotlightId, defaultShopCategoryId, shopParams);

        // This check runs after base.Setup. Both elements are cast to string.
        if (shopParams == null || shopParams.Length != 2)
        {
            throw new Exception("Expected source and source id");
        }

        source = (string)shopParams[0];
        sourceId = (string)shopParams[1];
        SyncResources();
    }

    protected override void InitConfig()
    {
        base.InitConfig();

        iaps = ServiceLocator.IAP.GetAvailablePurchases();
    }

    protected override void InitUI()
    {
        base.InitUI();

        // The loop runs over CategoryIds and indexes Tabs and ActiveTabs by the same position, so
        // each array needs an entry per category.
        for(int i = 0, count = CategoryIds.Length; i < count; ++i)
        {
            if(Tabs != null && Tabs.Length > 0)
            {
                InitTab(Tabs[i].gameObject);
            }
            if(ActiveTabs != null && ActiveTabs.Length > 0)
            {
                InitTab(ActiveTabs[i].gameObject);
            }
        }
        if (null != ShopTitle)
        {
            ShopTitle.text = JB.Loc("shop_main_title");
        }
    }

    protected virtual void InitTab(GameObject tab)
    {
        UILabel[] labels = tab.GetComponentsInChildren<UILabel>();

        if(labels != null && labels.Length > 0)
        {
        }
    }

    protected override List<GameObject> GetCollectionEntries(string categoryId)
    {
        if(categoryId.Equals("Gems"))   
        {   
            return GetIAPEntries();
        }
        else if(categoryId == "Treasure")
        {
            return GetTreasureEntries(categoryId);
        }
        else if(categoryId == "Resources")
        {
            return GetResourceEntries(categoryId);
        }
        else
        {
            return base.GetCollectionEntries(categoryId);
        }
    }

    private List<GameObject> GetIAPEntries()
    {
        List<GameObject> results = new List<GameObject>();

        foreach(InAppPurchaseComponent iap in this.iaps)
        {
            if(iap.Hidden == false)
            {
                GameObject entry = GetItemEntry(iap.EntityTemplateId);
                results.Add(entry);
            }
        }

        return results;
    }

    private List<GameObject> GetTreasureEntries(string categoryId)
    {
        List<GameObject> entries = new List<GameObject>();
        GameObject entry = null;

        if(ServiceLocator.LtoManager.CurrentOffer != null && 
           ServiceLocator.LtoManager.CurrentOffer.CanBePurchased)
        {
            // The offer card comes from the "LTOShopItem" prefab, set up with the offer's template
            // id and named "ShopFront_<id>".
            entry = ServiceLocator.ResourceCache.FetchPrefabFromDisk("LTOShopItem");
            if (entry != null)
            {
                entry.GetComponent<IShopItemEntry>().Init(ServiceLocator.LtoManager.CurrentOffer.GetEntityTemplateId(), this);
                entry.name = "ShopFront_" + ServiceLocator.LtoManager.CurrentOffer.GetEntityTemplateId();
                entries.Add(entry);
            }
        }
        entries.AddRange(base.GetCollectionEntries(categoryId));
        return entries;
    }
    
    private List<GameObject> GetResourceEntries(string categoryId)
    {
        List<GameObject> entries = new List<GameObject>();
        
        // Entries from the "Special" category come before the tab's own entries.
        List<GameObject> refills = base.GetCollectionEntries("Special");
        entries.AddRange(refills);
        entries.AddRange(base.GetCollectionEntries(categoryId));
        return entries;
    }

    /// <summary>
    /// Returns null when the template is missing or lacks a configured prefab. Otherwise it returns
    /// an initialized entry named "Shop_&lt;id&gt;".
    /// </summary>
    protected override GameObject GetItemEntry(string EntityId)
    {
        GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(EntityId);
        if(entityTemplate != null && entityTemplate.HasComponent<ShopItemConfigurationComponent>())
        {
            ShopItemConfigurationComponent shopComponent = entityTemplate.GetComponent<ShopItemConfigurationComponent>();
            if(shopComponent != null && shopComponent.prefab != null)
            {
                GameObject entry = ServiceLocator.ResourceCache.FetchPrefabFromDisk(shopComponent.prefab);
                if(entry != null)
                {
                    entry.GetComponent<IShopItemEntry>().Init(EntityId, this);
                    entry.name = "Shop_" + EntityId;
                    return entry;
                }
            }
        }

        return null;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // The counter resets to zero on each refresh and any excess time is dropped. With frames
        // of 0.4 s, the refresh happens at 1.2 s.
        TimerCounter += UnityEngine.Time.deltaTime;
        
        if (TimerCounter >= PING_TIMEOUT)
        {
            SyncResources();

            TimerCounter = 0.0f;
        }
    }

    public virtual void SyncResources()
    {
        Coins.text = GameState.Player.GetResourceValue("e_resource_coin").ToString("N0");
        Archons.text = GameState.Player.GetResourceValue("e_resource_upgradematerials").ToString("N0");
        Food.text = GameState.Player.GetResourceValue("e_resource_food").ToString("N0");
        Gems.text = GameState.Player.GetResourceValue("e_resource_premium").ToString("N0");

        UpdateBars();
    }

    public virtual void UpdateBars()
    {
        // Despite its name, maxHoard holds the current amount. Each bar is current over capacity,
        // so 500 of 1000 gives 0.5.
        double maxHoard = GameState.Player.GetResourceValue("e_resource_coin");
        if(CoinBar != null)
        {
            CoinBar.value = (float)(maxHoard / GameState.Player.GetResourceValue("e_resource_coin_capacity"));
        }
        
        maxHoard = GameState.Player.GetResourceValue("e_resource_upgradematerials");
        if(MaterialBar != null)
        {
            MaterialBar.value = (float)(maxHoard / GameState.Player.GetResourceValue("e_resource_upgradematerials_capacity"));
        }
                
        maxHoard = GameState.Player.GetResourceValue("e_resource_food");
        if(FoodBar != null)
        {
            FoodBar.value = (float)(maxHoard / GameState.Player.GetResourceValue("e_resource_food_capacity"));
        }
    }

    public override void HideTooltips()
    {
        // Only the grid of the selected tab is searched. Entries that also implement
        // IEventsInterceptor have their tooltip hidden.
        UIGrid grid = this.ScrollPanels[this.CurrentSelectedTab];
        if (grid != null)
        {
            var entries = grid.GetComponentsInChildren<IShopItemEntry>();
            foreach (var entry in entries)
            {
                if (entry is IEventsInterceptor)
                {
                    ((IEventsInterceptor)entry).HideTooltip();
                }
            }
        }
    }

    public void OnTabClicked()
    {
        // UIToggle.current is the toggle raising the event. Its index picks the category from
        // CategoryIds.
        for(int i = 0; i < Tabs.Length; i++)
        {
            if(UIToggle.current == Tabs[i])
            {
                this.CurrentSelectedTab = CategoryIds[i];
                break;
            }
        }
    }

    public override bool IsLockedPopup()
    {
        return true;
    }

    public override void Close()
    {
        // The HUD premium button is re-enabled before the base close runs.
        HUD.EnablePremiumButton();
        base.Close();
    }
}
