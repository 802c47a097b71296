/*
 * Shows a player leaderboard, or a guild leaderboard, as rows in a scrolling grid. OnOpen records
 * the scroll root's starting position and loads the player board. Each load clears the grid, then
 * either queues a server transaction whose success callback renders, or renders data already held
 * by PvpManager or Guilds. Rendering builds rows from prefabs, adds a divider and neighbouring
 * rows when the player or guild falls outside the top list, and after 0.1 s lays out the grid and
 * fades it in.
 */
using System;
using UnityEngine;

public class PvpLeaderboardPopup : PopupBehavior
{
    public UIGrid ScrollPanel;
    public UILabel LoadingLabel;
    public UILabel PlatformLBLabel;
    public GameObject AppleIcon;
    public GameObject GPGSIcon;
    public GameObject ScrollRoot;
    protected Vector3 initialRootPos;

    public void Setup()
    {
        // The loading text is shown at once when the player board still has to be fetched.
        if (ServiceLocator.PvpManager.NeedToLoadLeaderboard)
        {
            LoadingLabel.gameObject.SetActive(true);
            LoadingLabel.text = JB.Loc("pvp_leaderboard_loading");
        }

        PlatformLBLabel.text = JB.Loc("platform_ios");
        AppleIcon.SetActive(true);
        GPGSIcon.SetActive(false);

        AppleIcon.SetActive(false);
        GPGSIcon.SetActive(true);

        PlatformLBLabel.text = JB.Loc("platform_android");

        ServiceLocator.UIManager.OnPopupReady(this);
    }

    public override void OnOpen()
    {
        // Captured before the first load so that every render puts the scroll root back at this
        // position.
        initialRootPos = ScrollRoot.transform.localPosition;
        LoadLeaderboard();
    }

    public void LoadLeaderboard()
    {
        ScrollPanel.gameObject.DestroyAllChildren();

        if (ServiceLocator.PvpManager.NeedToLoadLeaderboard)
        {
            LoadingLabel.gameObject.SetActive(true);
            LoadingLabel.text = JB.Loc("pvp_leaderboard_loading");
            ROGetPvpLeaderboardTransaction xact = new ROGetPvpLeaderboardTransaction();
            xact.SuccessCallback = OnLeaderboardLoaded;
            xact.queue();
        }
        else
        {
            LoadingLabel.gameObject.SetActive(false);
            RenderLeaderboard();
        }
    }

    public void LoadGuildLeaderboard()
    {
        ScrollPanel.gameObject.DestroyAllChildren();

        // Guild data is refetched when flagged dirty or when more than 300 seconds old. Server
        // milliseconds are divided by 1000 to compare in seconds, so data loaded at 1000 s is
        // refetched at 1300.5 s.
        if (ServiceLocator.Guilds.LeaderboardDirty || (ServiceLocator.Guilds.LastLeaderBoardLoadedTime + 300) < (ServiceLocator.time.projectedServerTimeInMilliseconds / 1000d))
        {
            LoadingLabel.gameObject.SetActive(true);
            LoadingLabel.text = JB.Loc("pvp_leaderboard_loading");

            // A player without a guild sends an empty id.
            string guildId = string.Empty;

            if (GameState.Player.Guild != null)
            {
                guildId = GameState.Player.Guild.GuildId;
            }

            GuildGetLeaderboardTransaction xact = new GuildGetLeaderboardTransaction(guildId);
            xact.SuccessCallback = OnGuildLeaderboardLoaded;
            xact.queue();
        }
        else
        {
            RenderGuildLeaderboard();
        }
    }

    public void OnLeaderboardLoaded(BaseTransaction xact)
    {
        // Unity's overloaded equality makes a destroyed popup compare equal to null, so a response
        // that arrives after the popup closed renders nothing.
        if ((this != null))
        {
            RenderLeaderboard();
        }
    }

    public void OnGuildLeaderboardLoaded(BaseTransaction xact)
    {
        if ((this != null))
        {
            RenderGuildLeaderboard();
        }
    }

    public void OnPlatformLBClicked()
    {
        // A player who is not signed in to the platform gaming network is sent to authenticate
        // instead of opening its leaderboard.
        if (!ServiceLocator.PlatformGamingNetworkManager.IsSignedIn())
        {
            ServiceLocator.PlatformGamingNetworkManager.HardAuthenticate();
        }
        else
        {
            PlayGameServices.showLeaderboard("YOUR_LEADERBOARD_ID");
        }
    }

    public void RenderLeaderboard()
    {
        // The root stays invisible and back at its start position until the delayed layout fades
        // it in.
        ScrollRoot.GetComponent<UIPanel>().alpha = 0;
        ScrollRoot.transform.localPosition = initialRootPos;
        LoadingLabel.gameObject.SetActive(false);

        // render top
        for (int i = 0; i < ServiceLocator.PvpManager.LeaderboardTop.Count; ++i)
        {
            GameObject go = ServiceLocator.ResourceCache.FetchPrefabFromDisk("LeaderboardItem");
            // Top rows pass their list index as the zero-based rank.
            go.GetComponent<PvpLeaderboardEntry>().Setup(i, ServiceLocator.PvpManager.LeaderboardTop[i]);
            ScrollPanel.AddChild(go.transform);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
        }

        // A PlayerRank beyond the top list's length means the player is outside it, so a divider
        // and neighbour rows follow.
        if (ServiceLocator.PvpManager.PlayerRank > ServiceLocator.PvpManager.LeaderboardTop.Count)
        {
            GameObject divider = ServiceLocator.ResourceCache.FetchPrefabFromDisk("LeaderboardDivider");
            ScrollPanel.AddChild(divider.transform);
            divider.transform.localScale = Vector3.one;
            divider.transform.localPosition = Vector3.zero;

            // render neighbors
            for (int i = 0; i < ServiceLocator.PvpManager.LeaderboardNeighbors.Count; ++i)
            {
                // Neighbour i has one-based rank i + TopNeighborRank and is drawn only when that
                // rank is past the top list, so no one appears twice. With 50 top rows and
                // TopNeighborRank 48, i = 0 to 2 are skipped and i = 3 is drawn with zero-based
                // rank 50, shown as 51.
                if (i + ServiceLocator.PvpManager.TopNeighborRank > ServiceLocator.PvpManager.LeaderboardTop.Count)
                {
                    GameObject go = ServiceLocator.ResourceCache.FetchPrefabFromDisk("LeaderboardItem");
                    go.GetComponent<PvpLeaderboardEntry>().Setup(i + ServiceLocator.PvpManager.TopNeighborRank - 1, ServiceLocator.PvpManager.LeaderboardNeighbors[i]);
                    ScrollPanel.AddChild(go.transform);
                    go.transform.localScale = Vector3.one;
                    go.transform.localPosition = Vector3.zero;
                }
            }
        }

        // After 0.1 s on the coroutine engine the grid is repositioned and the root fades in over
        // 0.25 s, so rows are not seen before layout.
        MonoBehaviorExtensions.SetTimeout(ServiceLocator.CoroutineEngine, 0.1f, () =>
        {
            ScrollPanel.Reposition();
            TweenUtil.FadeIn(ScrollRoot, 0.25f);
        });
    }

    public void RenderGuildLeaderboard()
    {
        ScrollRoot.GetComponent<UIPanel>().alpha = 0;
        ScrollRoot.transform.localPosition = initialRootPos;
        ScrollPanel.gameObject.DestroyAllChildren();
        LoadingLabel.gameObject.SetActive(false);

        // render top
        bool playerRenderedInTop = false;

        // Finding the player's own guild among the top rows suppresses the divider and neighbour
        // block below.
        for (int i = 0; i < ServiceLocator.Guilds.LeaderboardTop.Count; ++i)
        {
            GuildDigest digest = ServiceLocator.Guilds.LeaderboardTop[i];

            if (GameState.Player.Guild != null && digest.GuildId == GameState.Player.Guild.GuildId)
            {
                playerRenderedInTop = true;
            }

            GameObject go = ServiceLocator.ResourceCache.FetchPrefabFromDisk("GuildLeaderboardItem");
            go.GetComponent<GuildLeaderboardItem>().Setup(digest, i);
            ScrollPanel.AddChild(go.transform);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
        }

        // Render the player's digest and a few above and below them.
        if (!playerRenderedInTop && (GameState.Player.Guild != null))
        {
            // Only for a player who has a guild outside the top list; every neighbour digest is
            // drawn, with indexes starting at TopNeighborRank - 1.
            GameObject divider = ServiceLocator.ResourceCache.FetchPrefabFromDisk("LeaderboardDivider");
            ScrollPanel.AddChild(divider.transform);
            divider.transform.localScale = Vector3.one;
            divider.transform.localPosition = Vector3.zero;

            // render neighbors
            for (int i = 0; i < ServiceLocator.Guilds.LeaderboardNeighbors.Count; ++i)
            {
                GuildDigest digest = ServiceLocator.Guilds.LeaderboardNeighbors[i];

                GameObject go = ServiceLocator.ResourceCache.FetchPrefabFromDisk("GuildLeaderboardItem");
                go.GetComponent<GuildLeaderboardItem>().Setup(digest, i + ServiceLocator.Guilds.TopNeighborRank - 1);
                ScrollPanel.AddChild(go.transform);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
            }
        }

        MonoBehaviorExtensions.SetTimeout(ServiceLocator.CoroutineEngine, 0.1f, () =>
        {
            ScrollPanel.Reposition();
            TweenUtil.FadeIn(ScrollRoot, 0.25f);
        });
    }
}
