/*
 * Drives the manage tab for a player who is in a guild. It fills the header labels and the
 * message-of-the-day field from GameState.Player.Guild, builds one list row per sorted member and
 * renders the banner sigil. Setup and OnBecameVisible both lead into RebuildView, which either
 * reloads the guild through a transaction or rebuilds the rows directly, depending on flags held
 * by ServiceLocator.Guilds. Clicking a member opens a details popup whose callback refreshes the
 * labels and rows. Editing details slides this object aside with iTween while a lazily created
 * edit interior takes over, and the roster rows stay hidden until it slides back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Hosted by GuildManagementPopup, which calls Setup once when the tab is first loaded and
/// OnBecameVisible on every activation. Parent is the hosting popup and is used to close it and to
/// broadcast changes.
/// </summary>
public class GuildManageInterior : IGuildInterior
{
    public GameObject EditAnchorGO;
    public GuildCreateEditInterior EditInterior;

    public UILabel GuildLabel;
    public UILabel PolicyLabel;
    public UILabel RequiredHonorLabel;
    public UILabel MembersLabel;
    public UILabel TotalHonorLabel;
    public UILabel LoadingLabel;
    public UIInput MOTDInput;
    public UIGrid ScrollPanel;
    public GameObject ScrollRoot;
    public GameObject EditGuildGO;
    public GameObject EditMOTDGO;
    public GameObject BannerRoot;
    public GuildSigil Sigil;

    public UISprite Glow1;
    public UISprite Glow2;

    protected bool Loaded;
    /// <summary>
    /// Rows created by the last PopulateRoster call. TapContentsOff and TapContentsOn toggle these
    /// rows, so the list must have been built by PopulateRoster before either of them runs.
    /// </summary>
    protected List<GameObject> CurrentResults;
    /// <summary>
    /// Snapshot of the message-of-the-day text, taken when editing starts and updated on each
    /// changed submit. OnMOTDSubmit sends nothing while the input still equals it.
    /// </summary>
    protected string m_MotdValue = string.Empty;
        
    public override void Setup(GuildManagementPopup parent)
    {
        // The view is built right after the base setup, so the first display does not depend on
        // RosterDirty being set.
        base.Setup(parent);
        RebuildView();
    }
    
    public override void OnBecameVisible()
    {
        // A full rebuild happens only when another screen marked the roster dirty. JB.OnFrameEnd
        // defers that rebuild to the end of the current frame.
        if (ServiceLocator.Guilds.RosterDirty)
        {
            JB.OnFrameEnd(new TimeoutHandler(() => RebuildView()));
        }
        SyncGlowColor();
        MOTDInput.suppressDeselect = true;
        
        // The scroll panel's bottom edge is re-anchored flush to the popup every time the tab is
        // shown. UpdateAnchors then applies the new target immediately rather than waiting for the
        // panel's own update.
        ScrollRoot.GetComponent<UIPanel>().bottomAnchor.target = Parent.transform;
        ScrollRoot.GetComponent<UIPanel>().bottomAnchor.absolute = 0;
        ScrollRoot.GetComponent<UIPanel>().UpdateAnchors();
    }
    
    public override void OnGuildDataChanged()
    {
        SyncGlowColor();
    }
    
    public void SyncGlowColor()
    {
        // Both glow sprites take the same colour from the guild service. This runs on each showing
        // and whenever the popup broadcasts a data change.
        Color c = ServiceLocator.Guilds.GetGlowColor();
        Glow2.color = c;
        Glow1.color = c;
    }
    
    public void RebuildView()
    {
        // RosterDirty is cleared first, so OnBecameVisible will not schedule another rebuild until
        // something sets the flag again.
        ServiceLocator.Guilds.RosterDirty = false;
        
        // Do we want to refresh the roster player list?
        DoLocalization();
        // When this flag is set, the guild is fetched again and the roster is shown only from the
        // success callback. The loading label stays visible until PopulateRoster hides it.
        if (ServiceLocator.Guilds.MemberLeaderboardDirty)
        {
            // Load the roster
            LoadingLabel.gameObject.SetActive(true);
            ServiceLocator.Guilds.MembersDirty = false;
            
            GuildLoadTransaction load = new GuildLoadTransaction(GameState.Player.Guild.GuildId);
            load.queue();
            // On success the guild model is refreshed from the response before the rows are
            // rebuilt from it.
            load.SuccessCallback = (BaseTransaction transaction) => { GameState.Player.Guild.OnGuildRefreshed(transaction); PopulateRoster(); };
        }
        else
        {
            PopulateRoster();
        }
        
        // Load banner
        if (Sigil != null)
        {
            // The previous sigil is destroyed before a new one is rendered, so repeated rebuilds
            // leave a single banner under BannerRoot.
            GameObject.Destroy(Sigil.gameObject);
        }
        Sigil = GuildSigil.Render(BannerRoot, GameState.Player.Guild);
    }
    
    public void DoLocalization()
    {
        GuildLabel.text = GameState.Player.Guild.GuildName;
        // Numbers are formatted with N0, so a count such as 1234 appears with group separators for
        // the current culture, for example 1,234.
        PolicyLabel.text = JB.LocWithParams("guild_details_policy_type",
                                             Hash.Create(
                                                "policy", GameState.Player.Guild.Policy));
        MembersLabel.text = JB.LocWithParams("guild_details_members_label",
                                             Hash.Create(
                                                "count", GameState.Player.Guild.Roster.Count.ToString("N0"),
                                                "capacity", GameState.Player.Guild.GetCapacity().ToString("N0")));
        TotalHonorLabel.text = JB.LocWithParams("guild_details_total_honor",
                                                   Hash.Create(
                                                    "honor", GameState.Player.Guild.TotalTrophies.ToString("N0")));
        // A requirement of zero or less shows the localized "none" text instead of a number.
        if (GameState.Player.Guild.RequiredTrophies > 0)
        {
            RequiredHonorLabel.text = JB.LocWithParams("guild_details_required_honor",
                                                       Hash.Create(
                                                         "honor", GameState.Player.Guild.RequiredTrophies.ToString("N0")));
        }
        else
        {
            RequiredHonorLabel.text = JB.Loc("guild_details_required_honor_none");
        }
        
        // With no stored message, plain members see an empty field, while every other role sees
        // the localized empty-MOTD text.
        if (!string.IsNullOrEmpty(GameState.Player.Guild.GuildMOTD))
        {
            MOTDInput.defaultText = MOTDInput.value = GameState.Player.Guild.GuildMOTD;
        }
        else if (GameState.Player.Guild.MyRole == "MEMBER")
        {
            MOTDInput.defaultText = MOTDInput.value = string.Empty;
        }
        else
        {
            MOTDInput.defaultText = MOTDInput.value = JB.Loc("guild_details_empty_motd");
        }

        // Plain members lose both edit controls. Nothing in this class switches those controls
        // back on.
        if (GameState.Player.Guild.MyRole == "MEMBER")
        {
            EditGuildGO.SetActive(false);
            EditMOTDGO.SetActive(false);
        }
    }
    
    public void PopulateRoster()
    {
        // Rebuilds every row from scratch. Existing rows are torn down first, then one
        // GuildPlayerListItem prefab is created for each entry of SortedMembers, in that order.
        LoadingLabel.gameObject.SetActive(false);

        // Each old row is detached from the grid and destroyed at once, so the Reposition call
        // below lays out only the new rows.
        foreach (Transform child in ScrollPanel.GetChildList())
        {
            ScrollPanel.RemoveChild(child);
            DestroyImmediate(child.gameObject);
        }
        CurrentResults = new List<GameObject>();

        List<GuildMember> sortedMembers = GameState.Player.Guild.SortedMembers;
        
        // i is each row's position in sorted order and is passed to that row's Setup. For example,
        // the third member gets 2.
        int i = 0;
        foreach (GuildMember member in sortedMembers)
        {
            GameObject go = ServiceLocator.ResourceCache.FetchPrefabFromDisk("GuildPlayerListItem");
            CurrentResults.Add(go);
            go.GetComponent<GuildMemberItem>().Setup(member, i, OnPlayerClicked);
            ScrollPanel.AddChild(go.transform);
            // Scale and position are reset after parenting. The grid's Reposition then places each
            // row.
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            i++;
        }
        ScrollPanel.Reposition();
    }
    
    public void OnPlayerClicked (GuildMemberItem item)
    {
        // Opens the details popup in my-guild mode. Its action callback refreshes this tab after a
        // promote, demote or kick.
        GuildMemberDetails popup = ServiceLocator.UIManager.OpenPopupImmediate<GuildMemberDetails>("GuildPlayerDetailsInterior", true, false);
        popup.Setup(item.Member, true, OnMemberActionTaken);
    }
    
    public void OnMemberActionTaken ()
    {
        // Refreshes the labels and rows from the local guild data, without reloading from the
        // server.
        DoLocalization();
        PopulateRoster();
    }
    
    public void OnLeaveClicked ()
    {
        string guildName = GameState.Player.Guild.GuildName;
        string myRole = GameState.Player.Guild.MyRole;
        // A master can leave only when alone, and doing so deletes the guild behind a timed
        // confirm of 5. With two or more members, for example the master plus one member, only an
        // informational popup appears. Other roles get a timed confirm of 3 to leave.
        if (myRole == "MASTER")
        {
            if (GameState.Player.Guild.Roster.Count > 1)
            {
                OneButtonPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<OneButtonPopup>("DefaultNoXPopup", true, false);
                popup.Setup(
                    JB.Loc("guild_cant_quit_title"),
                    JB.Loc("guild_cant_quit_body"),
                    "OK", null, null, false);
            }
            else
            {
                ServiceLocator.UIManager.TimedConfirm(
                    JB.Loc("guild_delete_title"),
                    JB.LocWithParams("guild_delete_body", Hash.Create("guildName", guildName)),
                    "cancel", "delete",
                    5, OnLeaveConfirmed);
            }
        }
        else
        {
            ServiceLocator.UIManager.TimedConfirm(
                    JB.Loc("guild_quit_title"),
                    JB.LocWithParams("guild_quit_body", Hash.Create("guildName", guildName)),
                    "cancel", "leave",
                    3, OnLeaveConfirmed);
        }
    }
    
    public void OnLeaveConfirmed ()
    {
        // The guild name is read before Quit and Close, so the flyup shown afterwards does not
        // depend on guild state after quitting.
        string name = GameState.Player.Guild.GuildName;
        // Any sent-invite entry for this guild is removed from the player's list before leaving.
        if (GameState.Player.GuildInviteSent != null &&
            GameState.Player.GuildInviteSent.Contains(GameState.Player.Guild.GuildId))
        {
            GameState.Player.GuildInviteSent.Remove(GameState.Player.Guild.GuildId);
        }
        
        ServiceLocator.Stats.Count("guild", "member", "left");
        // Flags the sigil for redraw by other screens, then quits the guild, closes the popup and
        // leaves guild chat.
        ServiceLocator.Guilds.GuildSigilDirty = true;
        GameState.Player.Guild.Quit();
        Parent.Close();
        ServiceLocator.UIManager.ShowFlyupText(JB.LocWithParams("guild_quit_confirm", Hash.Create("guildName", name)),
                                               FlyupTextBehavior.DEFAULT, "FlyupText");
        ServiceLocator.Chat.LeaveGuildChat();
    }
    
    public void OnMOTDEditClicked ()
    {
        // Records the current text so OnMOTDSubmit can tell whether anything changed, then focuses
        // the input.
        m_MotdValue = MOTDInput.value;
        MOTDInput.ForceSelect();
    }
    
    public void OnMOTDSubmit ()
    {
        string message = MOTDInput.value;

        // Only a changed message is stored, sent, announced and broadcast. Submitting unchanged
        // text does nothing.
        if (message != m_MotdValue)
        {
            m_MotdValue = message;
            // The local model is updated right away. It does not wait for the queued transaction
            // to finish.
            GameState.Player.Guild.GuildMOTD = message;
            
            EditGuildMOTDTransaction transaction = new EditGuildMOTDTransaction(message);
            transaction.queue();
            
            ServiceLocator.UIManager.ShowFlyupText(JB.Loc("guild_motd_saved"),
                                                   FlyupTextBehavior.DEFAULT, "FlyupText");
            Parent.BroadcastGuildDataUpdated();
        }
    }
    
    public void OnGuildDetailsEditClicked ()
    {
        // The edit interior is created under EditAnchorGO on first use and reused on later edits.
        if (EditInterior == null)
        {
            // Load interior
            GameObject go = ServiceLocator.ResourceCache.FetchPrefabFromDisk("GuildCreateEditInterior");
            EditInterior = go.GetComponent<GuildCreateEditInterior>();
            EditAnchorGO.AddChild(go);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
        }
        // Slides this object to local (-970, 0, -1) over 0.5 with easeInQuint. The matching 0.5
        // timeout hides the roster rows as the slide ends.
        Hashtable hashtable = new Hashtable();
        hashtable ["position"] = new Vector3(-970, 0, -1);
        hashtable ["time"] = 0.5f;
        hashtable ["isLocal"] = true;
        hashtable ["easetype"] = iTween.EaseType.easeInQuint;
        
        ServiceLocator.CoroutineEngine.SetTimeout(0.5f, new TimeoutHandler(TapContentsOff));
        // Both the cancel and the success callback slide this object back.
        EditInterior.SetupEdit(GameState.Player.Guild, EditCancelledCallback, EditSuccessCallback);

        iTween.MoveTo(gameObject, hashtable);
    }
    
    public void TweenEditBack ()
    {
        // Reverses the edit slide: it moves back to the local origin over the same 0.5, then shows
        // the rows again once the move has had time to finish.
        Hashtable hashtable = new Hashtable();
        hashtable ["position"] = Vector3.zero;
        hashtable ["time"] = 0.5f;
        hashtable ["isLocal"] = true;
        hashtable ["easetype"] = iTween.EaseType.easeInQuint;
        
        iTween.MoveTo(gameObject, hashtable);
        ServiceLocator.CoroutineEngine.SetTimeout(0.5f, new TimeoutHandler(TapContentsOn));
    }
    
    public void TapContentsOff ()
    {
        foreach (GameObject go in CurrentResults)
        {
            go.SetActive(false);
        }
    }
    
    public void TapContentsOn ()
    {
        foreach (GameObject go in CurrentResults)
        {
            go.SetActive(true);
        }
        // The scroll root fades back in over 0.15 after the rows are reactivated.
        TweenUtil.FadeIn(ScrollRoot, 0.15f);
    }
    
    public void EditCancelledCallback ()
    {
        TweenEditBack();
    }
    
    public void EditSuccessCallback ()
    {
        // After a successful edit, this slides back, notifies every loaded tab and rebuilds this
        // view, so the new name, policy and banner appear.
        TweenEditBack();
        Parent.BroadcastGuildDataUpdated();
        RebuildView();
    }
}
