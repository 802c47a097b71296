/*
 * Hosts the guild popup's up to three tabs and chooses which interiors to offer from the player's
 * guild membership and role. SetupTabs builds GuildTabConfiguration entries that map each tab slot
 * to a prefab name, a container and two labels. ActivateTabContents loads an interior the first
 * time its tab is activated and calls OnBecameVisible on every activation. Interiors report
 * changes through BroadcastGuildDataUpdated, which passes them to every loaded interior and then
 * to the guild model and service. Setup must run before the tab handlers, because those handlers
 * index into Tabs.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildManagementPopup : PopupBehavior
{
    protected bool IsClosing = false;
    
    public UILabel TitleLabel;
    
    public GameObject Tab1Container;
    public GameObject Tab1Contents;
    public GameObject Tab1ButtonContainer;
    public UILabel Tab1Label;
    public UILabel Tab1LabelActive;
    
    public GameObject Tab2Container;
    public GameObject Tab2Contents;
    public GameObject Tab2ButtonContainer;
    public UILabel Tab2Label;
    public UILabel Tab2LabelActive;
    
    public GameObject Tab3Container;
    public GameObject Tab3Contents;
    public GameObject Tab3ButtonContainer;
    public UILabel Tab3Label;
    public UILabel Tab3LabelActive;
    
    /// <summary>
    /// Set only when the invites tab exists, so that Refresh can update its caption without
    /// searching Tabs.
    /// </summary>
    protected GuildTabConfiguration InvitesTab;

    public UISprite Glow;
    
    public List<GuildTabConfiguration> Tabs;
    
    /// <summary>
    /// Binds one tab slot to a label key or precomputed text, the prefab to load and the container
    /// to load it into. Interior stays null until the tab is first activated.
    /// </summary>
    public class GuildTabConfiguration
    {
        public string LocKey;
        /// <summary>
        /// When not empty, this text is used instead of localizing LocKey for the caption.
        /// </summary>
        public string LocalizedString;
        public string PrefabName;
        public IGuildInterior Interior;
        public GameObject ContentsContainer;
        
        public UILabel ActiveLabel;
        public UILabel InactiveLabel;
        
        public GuildTabConfiguration (string locKey, string prefabName, GameObject container, UILabel activeLabel, UILabel inactiveLabel)
        {
            LocKey = locKey;
            PrefabName = prefabName;
            ContentsContainer = container;
            ActiveLabel = activeLabel;
            InactiveLabel = inactiveLabel;
        }
    }
    
    public GuildManagementPopup ()
    {
    }
    
    public void Setup ()
    {
        // Tabs are built and rendered before the UI manager is told that the popup is ready.
        BeginRender();
        ServiceLocator.UIManager.OnPopupReady (this);
    }

    public void BeginRender ()
    {
        SetupTabs();
        TitleLabel.text = JB.Loc("guild_management_title");

        // The popup opens on the first slot: the manage tab for guild members, otherwise the join
        // tab.
        ActivateTabContents(0);
        SyncGlowColor();
    }
    
    public void SetupTabs ()
    {
        Tabs = new List<GuildTabConfiguration>();
        
        // With no guild, the tabs are join and create. In a guild, manage comes first. Officers
        // and masters then get invites in slot 2 and search in slot 3, while plain members get
        // search in slot 2, for two tabs in total.
        if (GameState.Player.Guild == null)
        {
            Tabs.Add(new GuildTabConfiguration("guild_tab_join", "GuildSearchInterior", Tab1Contents, Tab1Label, Tab1LabelActive));
            Tabs.Add(new GuildTabConfiguration("guild_tab_create", "GuildCreateEditInterior", Tab2Contents, Tab2Label, Tab2LabelActive));
        }
        else
        {
            Tabs.Add(new GuildTabConfiguration("guild_tab_manage", "GuildManageInterior", Tab1Contents, Tab1Label, Tab1LabelActive));
            if (GameState.Player.Guild.MyRole != "MEMBER")
            {
                GuildTabConfiguration tab = new GuildTabConfiguration("guild_tab_invites", "GuildRequestsInterior", Tab2Contents, Tab2Label, Tab2LabelActive);
                // A pending-request count is shown in the caption, for example "3" for three
                // requests. With no requests, the plain invites label is used.
                if (GameState.Player.Guild.ReceivedGuildRequests.Count > 0)
                {
                    tab.LocalizedString = JB.LocWithParams("guild_tab_invites_outstanding",
                                                           Hash.Create(
                                                              "count", GameState.Player.Guild.ReceivedGuildRequests.Count.ToString("N0")));
                }
                else
                {
                    tab.LocalizedString = JB.Loc("guild_tab_invites");
                }
                InvitesTab = tab;
                Tabs.Add(tab);
                Tabs.Add(new GuildTabConfiguration("guild_tab_search", "GuildSearchInterior", Tab3Contents, Tab3Label, Tab3LabelActive));
            }
            else
            {
                Tabs.Add(new GuildTabConfiguration("guild_tab_search", "GuildSearchInterior", Tab2Contents, Tab2Label, Tab2LabelActive));
            }
        }

        foreach (GuildTabConfiguration tab in Tabs)
        {
            // Both labels of a slot receive the same caption, so the text does not change when the
            // tab toggles between active and inactive.
            if (!string.IsNullOrEmpty(tab.LocalizedString))
            {
                tab.InactiveLabel.text = tab.ActiveLabel.text = tab.LocalizedString;
            }
            else
            {
                tab.InactiveLabel.text = tab.ActiveLabel.text = JB.Loc(tab.LocKey);
            }
        }
        
        // Unused slots are hidden and removed from the other buttons' toggle lists, so switching
        // tabs cannot reactivate them. With two tabs, only slot 3 is hidden.
        if (Tabs.Count < 2)
        {
            Tab1ButtonContainer.GetComponent<UIToggledObjects>().activate.Remove(Tab2ButtonContainer);
            Tab2ButtonContainer.SetActive(false);
        }
        if (Tabs.Count < 3)
        {
            Tab1ButtonContainer.GetComponent<UIToggledObjects>().activate.Remove(Tab3ButtonContainer);
            Tab2ButtonContainer.GetComponent<UIToggledObjects>().activate.Remove(Tab3ButtonContainer);
            Tab3ButtonContainer.SetActive(false);
        }
    }
    
    public void ActivateTabContents (int index)
    {
        // The index must be less than Tabs.Count, otherwise the list indexer throws. Calling
        // OnTab3Activated on a two-tab popup is one such case.
        GuildTabConfiguration tab = Tabs[index];
        if (tab.Interior == null)
        {
            // Load interior
            GameObject go = ServiceLocator.ResourceCache.FetchPrefabFromDisk(tab.PrefabName);
            tab.ContentsContainer.AddChild(go);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
        
            // Setup runs once per interior, right after it is parented, with this popup as its
            // parent. OnBecameVisible then runs on every activation, including the first.
            tab.Interior = go.GetComponent<IGuildInterior>();
            tab.Interior.Setup(this);
        }
        tab.Interior.OnBecameVisible();
    }
    
    public void OnTab1Activated ()
    {
        ActivateTabContents(0);
    }
    
    public void OnTab2Activated ()
    {
        ActivateTabContents(1);
    }
    
    public void OnTab3Activated ()
    {
        ActivateTabContents(2);
    }
    
    public void OnCloseClicked ()
    {
        Close();
    }
    
    public void BroadcastGuildDataUpdated ()
    {
        // Only interiors that have already been loaded are notified. Tabs not yet opened read
        // fresh data when they are first set up.
        foreach (GuildTabConfiguration tab in Tabs)
        {
            if (tab.Interior != null)
            {
                tab.Interior.OnGuildDataChanged();
            }
        }
        SyncGlowColor();
        GameState.Player.Guild.BroadcastUpdate();
        ServiceLocator.Guilds.OnGuildStateUpdated();
    }
    
    public void SyncGlowColor()
    {
        Glow.color = ServiceLocator.Guilds.GetGlowColor();
    }
    
    public override void Close()
    {
        // The popup is marked as closing before the base class closes it.
        IsClosing = true;
        base.Close();
    }
    
    public void Refresh ()
    {
        // Updates only the invites caption from the current request count. It does nothing when no
        // invites tab was created, either because the player has no guild or is a plain member.
        if (InvitesTab != null)
        {
            if (GameState.Player.Guild.ReceivedGuildRequests.Count > 0)
            {
                InvitesTab.ActiveLabel.text = InvitesTab.InactiveLabel.text = JB.LocWithParams("guild_tab_invites_outstanding",
                                                       Hash.Create(
                                                          "count", GameState.Player.Guild.ReceivedGuildRequests.Count.ToString("N0")));
            }
            else
            {
                InvitesTab.ActiveLabel.text = InvitesTab.InactiveLabel.text = JB.Loc("guild_tab_invites");
            }
        }
    }
}
