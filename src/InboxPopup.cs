/*
 * Holds two UI views: a player HUD showing name, trophies, account level with XP progress, power,
 * rank, guild and population, and an inbox popup listing messages as rows above resource bars.
 * Setup on the inbox refreshes the bars, hides the empty label and makes the list transparent
 * before reporting ready. OnOpen then builds the rows and fades the list in after a short delay.
 * Each row is an InboxUIItem that calls back into HandleMessageClaimed, which rebuilds the whole
 * list or removes only that row, then refreshes the bars.
 */
using System;
using UnityEngine;
using Valteren.UI.View;

public class ViewPlayerHUD : MonoBehaviour
{
    /// <summary>
    /// Local Y given to OpponentPowerRootGO when the player has no guild; PowerAndRankYWithGuild is
    /// used when they have one.
    /// </summary>
    public int PowerAndRankYNoGuild;
    public int PowerAndRankYWithGuild;
    public UILabel AccountLevel;
    public UIProgressBar AccountXPBar;
    public GameObject OpponentGuildRootGO;
    public UILabel OpponentGuildLabel;
    public GameObject OpponentGuildBannerGO;
    public GameObject OpponentPowerRootGO;
    public UILabel RankLabel;
    public GameObject RankContainerGO;
    public UILabel UserName;
    public UILabel TrophyCountLabel;
    public UILabel PowerLabel;
    public UILabel PopulationLabel;

    public void Setup(Player player, Map map, int rank)
    {
        UserName.text = player.ScreenName;
        TrophyCountLabel.text = player.GetResourceValue("e_resource_pvp_trophy").ToString("N0");
        var accountXP = player.GetResourceValue("e_resource_accountxp");
        // XP is truncated to int before the level lookup.
        var currentLevel = ServiceLocator.GrowthCurveManager.GetCurrentAccountLevel((int)accountXP);
        AccountLevel.text = currentLevel.ToString("N0");

        var xpRequired = ServiceLocator.GrowthCurveManager.GetXpRequiredForAccountLevel(currentLevel);
        // Measures progress within the current level: with 1500 XP, a current-level threshold of
        // 1000 and a next-level threshold of 2000, the bar is (1500-1000)/(2000-1000) = 0.5.
        AccountXPBar.value = (float)((accountXP - xpRequired) /
                                     (ServiceLocator.GrowthCurveManager.GetXpRequiredForAccountLevel(currentLevel + 1) -
                                      xpRequired));


        PowerLabel.text = JB.LocWithParams("lb_power", Hash.Create("amount", Util.CalculateTotalPower(player, map).ToString("N0")));

        // A rank of zero or below hides the whole rank container instead of showing a number.
        if (rank > 0)
        {
            RankLabel.text = "{0}{1}{2}".format(JB.Loc("node_rank"), " ", rank.ToString("N0"));
        }
        else
        {
            RankContainerGO.SetActive(false);
        }

        if (player.GuildMembership != null)
        {
            OpponentGuildRootGO.SetActive(true);
            OpponentGuildLabel.text = player.GuildMembership.GuildName;
            // Only Y is replaced; x and z keep the root's current local values.
            var localPos = OpponentPowerRootGO.transform.localPosition;

            localPos = new Vector3(localPos.x, PowerAndRankYWithGuild, localPos.z);
            OpponentPowerRootGO.transform.localPosition = localPos;
            GuildSigil.Render(OpponentGuildBannerGO, player.GuildMembership, 100);
        }
        else
        {
            OpponentGuildRootGO.SetActive(false);
            var localPos = OpponentPowerRootGO.transform.localPosition;

            localPos = new Vector3(localPos.x, PowerAndRankYNoGuild, localPos.z);
            OpponentPowerRootGO.transform.localPosition = localPos;
        }

        // Shows the owned hero count over the PopulationMax counter, so 12 heroes with a max of 20
        // give "12/20".
        PopulationLabel.text = "{0}/{1}".format(player.Heroes.Count.ToString(), player.GetCounterValue("PopulationMax").ToString());

    }
    /// <summary>
    /// Queues the scene change with the UI manager before the scene manager shows the map scene.
    /// </summary>
    public void OnHomeClick()
    {
        ServiceLocator.UIManager.QueueSceneChange(false);
        ServiceLocator.SceneManager.ShowScene("MapScene", true, true, null);
    }

    public void OnLeaderboardClick()
    {
        var leaderboard =  ServiceLocator.UIManager.OpenPopupImmediate<PvpLeaderboardPopup>("PVPLeaderboardPopup", true, true);
        leaderboard.Setup();
    }
}

public class InboxPopup : PopupBehavior
{
    public UILabel CurrentMaterialsLabel;
    public UIProgressBar MaterialBar;
    public UILabel MaxMaterialsLabel;

    public UILabel CurrentCoinsLabel;
    public UIProgressBar CoinBar;
    public UILabel MaxCoinsLabel;

    public UILabel CurrentFoodLabel;
    public UIProgressBar FoodBar;

    public UILabel CurrentGemsLabel;

    public UIGrid ScrollPanel;

    public GameObject ScrollRoot;
    public GameObject OpenSequenceRoot;

    public UILabel TitleLabel;
    public UILabel EmptyLabel;

    public void Setup()
    {
        ServiceLocator.Stats.Count("inbox", "view");

        TitleLabel.text = JB.Loc("mailbox_title");

        UpdateBars();
        EmptyLabel.gameObject.SetActive(false);
        // The list starts fully transparent; OnOpen fades it in after the rows are built.
        ScrollRoot.GetComponent<UIPanel>().alpha = 0.0f;

        // Tell the UIManager that we're ready to open.
        ServiceLocator.UIManager.OnPopupReady(this);
    }

    public override void OnOpen()
    {
        PopulateInboxItems();
        // After 0.1 seconds the grid is laid out again and the scroll root fades in over 0.5
        // seconds.
        MonoBehaviorExtensions.SetTimeout(ServiceLocator.CoroutineEngine, 0.1f, () =>
        {
            ScrollPanel.Reposition();
            TweenUtil.FadeIn(ScrollRoot, 0.5f, 0f, null);
        });

    }

    /// <summary>
    /// Called by a row to show its opening animation; resetting local position and scale places it
    /// at the root's origin at the root's scale.
    /// </summary>
    public void RenderOpeningSequence(OpenItemAnimationSequence seq)
    {
        OpenSequenceRoot.AddChild(seq.gameObject);
        seq.gameObject.transform.localPosition = Vector3.zero;
        seq.gameObject.transform.localScale = Vector3.one;
    }

    public void HandleMessageClaimed(InboxUIItem item, bool DidDirty)
    {
        // A dirty claim, set when a treasure chest claim succeeds, rebuilds every row; otherwise
        // only the claimed row is removed and destroyed.
        if (DidDirty)
        {
            PopulateInboxItems();
        }
        else
        {
            ScrollPanel.RemoveChild(item.gameObject.transform);
            GameObject.DestroyImmediate(item.gameObject);
            if (ServiceLocator.Inbox.ItemCount <= 0)
            {
                EmptyLabel.gameObject.SetActive(true);
                EmptyLabel.text = JB.Loc("mailbox_empty");
            }
        }
        UpdateBars();
    }

    public void PopulateInboxItems()
    {
        // Every existing row is detached and destroyed first, so repeated calls don't stack
        // duplicate rows.
        foreach (Transform child in ScrollPanel.GetChildList())
        {
            ScrollPanel.RemoveChild(child);
            GameObject.DestroyImmediate(child.gameObject);
        }

        if (ServiceLocator.Inbox.ItemCount > 0)
        {
            EmptyLabel.gameObject.SetActive(false);

            // Rows are named with a count that starts at the item total and drops by one per
            // message, zero-padded by D3: three messages become "003", "002", "001".
            var Cnt = ServiceLocator.Inbox.CurrentItems.Count;
            foreach (InboxItem msg in ServiceLocator.Inbox.CurrentItems)
            {
                GameObject PrefabToUse = null;
                // EventGrant is checked first, so an admin message of that type still gets the
                // event prefab.
                if (msg.MessageType == "EventGrant")
                    PrefabToUse = ServiceLocator.ResourceCache.FetchPrefabFromDisk("MailboxEventOverItem");
                else if(msg.IsAdminMessage)
                    PrefabToUse = ServiceLocator.ResourceCache.FetchPrefabFromDisk("MailboxAdminResourceItem");
                else
                    PrefabToUse = ServiceLocator.ResourceCache.FetchPrefabFromDisk("MailboxResourceItem");

                ScrollPanel.AddChild(PrefabToUse.transform);
                // Links the row's drag handler to the list's scroll view, so dragging a row
                // scrolls the list.
                PrefabToUse.GetComponent<UIDragScrollView>().scrollView = ScrollRoot.GetComponent<UIScrollView>();

                // A row whose Init throws is destroyed instead of aborting the loop; Cnt still
                // drops, so later rows keep their numbers.
                try
                {
                    PrefabToUse.GetComponent<InboxUIItem>().Init(msg, this);
                    
                    PrefabToUse.transform.localScale = Vector3.one;
                    PrefabToUse.transform.localPosition = Vector3.zero;
                    PrefabToUse.name = Cnt.ToString("D3");
                    
                }
                catch
                {
                    GameObject.Destroy(PrefabToUse);
                }
                Cnt--;
            }

            ScrollPanel.Reposition();
        }
        else
        {
            EmptyLabel.gameObject.SetActive(true);
            EmptyLabel.text = JB.Loc("mailbox_empty");
        }
    }

    public void UpdateBars()
    {
        var coinQty = GameState.Player.GetResourceValue("e_resource_coin");
        MaxCoinsLabel.text = JB.LocWithParams("max_label", Hash.Create("amount", GameState.Player.GetResourceValue("e_resource_coin_capacity").ToString("N0")));
        CurrentCoinsLabel.text = coinQty.ToString("N0");
        // Fill is quantity over capacity, so 250 coins with a capacity of 1000 give 0.25; the coin
        // and material bars are not clamped.
        CoinBar.value = (float)(coinQty / GameState.Player.GetResourceValue("e_resource_coin_capacity"));

        var matQty = GameState.Player.GetResourceValue("e_resource_upgradematerials");
        MaxMaterialsLabel.text = JB.LocWithParams("max_label", Hash.Create("amount", GameState.Player.GetResourceValue("e_resource_upgradematerials_capacity").ToString("N0")));
        CurrentMaterialsLabel.text = matQty.ToString("N0");
        MaterialBar.value = (float)(matQty / GameState.Player.GetResourceValue("e_resource_upgradematerials_capacity"));

        var foodQty = GameState.Player.GetResourceValue("e_resource_food");
        // Food capacity is cast to int and printed without group separators.
        var foodStore = (int)GameState.Player.GetResourceValue("e_resource_food_capacity");
        // When stored food exceeds capacity, the amount gets a color tag; the "/capacity" part is
        // always tagged white.
        if (foodStore < foodQty)
        {
            CurrentFoodLabel.text = "[FFEF6B]" + foodQty.ToString("N0") + "[FFFFFF]/" + foodStore;
        }
        else 
        {
            CurrentFoodLabel.text = foodQty.ToString("N0") + "[FFFFFF]/" + foodStore;
        }
        
        // Clamped at 1, so food over capacity shows a full bar: 1200 of 1000 gives 1.0 instead of
        // 1.2.
        FoodBar.value = Mathf.Min((float)(foodQty / GameState.Player.GetResourceValue("e_resource_food_capacity")), 1.0f);

        var gemsQty = GameState.Player.GetResourceValue("e_resource_premium");
        CurrentGemsLabel.text = gemsQty.ToString("N0");
    }
}
