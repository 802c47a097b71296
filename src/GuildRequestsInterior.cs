/*
 * Lists the join requests the player's guild has received and lets a member accept or decline each
 * one. Setup fills the fixed labels and calls RefreshMembers, which rebuilds the list from
 * GameState.Player.Guild.ReceivedGuildRequests. Accepting opens a waiting screen and finishes in
 * HandleInviteApprovalResponse, while declining refreshes straight away. Each row is a
 * GuildPendingInviteItem whose two buttons call back into this class.
 */
using UnityEngine;
using System;

public class GuildRequestsInterior : IGuildInterior {

    public UILabel Description;
    public UILabel MemberCount;
    public UILabel NoRequestsLabel;

    public UIGrid ScrollPanel;
	public GameObject ScrollRoot;

    public override void Setup(GuildManagementPopup parent) {
        base.Setup(parent);
        
        Description.text = JB.Loc("guild_invite_description");
        MemberCount.text = JB.LocWithParams("guild_invite_members_label", Hash.Create("count", GameState.Player.Guild.Roster.Count.ToString("N0"),
            "capacity", GameState.Player.Guild.GetCapacity().ToString("N0")));
    
        NoRequestsLabel.text = JB.Loc("guild_invite_no_invites");

        RefreshMembers();
    }

    /// <summary>
    /// Anchors the scroll panel's bottom edge to the parent popup with no offset, so the list
    /// reaches down to the popup's bottom each time the tab is shown.
    /// </summary>
    public override void OnBecameVisible() {
        ScrollRoot.GetComponent<UIPanel>().bottomAnchor.target = Parent.transform;
        ScrollRoot.GetComponent<UIPanel>().bottomAnchor.absolute = 0;
        ScrollRoot.GetComponent<UIPanel>().UpdateAnchors();
    }

    /// <summary>
    /// Rebuilds the list from scratch: old rows are removed from the grid and destroyed
    /// immediately, so Reposition lays out only the new rows. When there are no requests, only the
    /// empty-state label is shown.
    /// </summary>
    public void RefreshMembers() {
        Parent.Refresh();

        foreach(Transform listTransform in ScrollPanel.GetChildList()) {
            ScrollPanel.RemoveChild(listTransform);
            DestroyImmediate(listTransform.gameObject);
        }

        if (GameState.Player.Guild.ReceivedGuildRequests.Count > 0) {
            NoRequestsLabel.gameObject.SetActive(false);

            foreach (var member in GameState.Player.Guild.ReceivedGuildRequests) {
                GameObject itemGO = ServiceLocator.ResourceCache.FetchPrefabFromDisk("GuildPlayerRequestItem");
                itemGO.GetComponent<GuildPendingInviteItem>().Setup(member, OnInviteApproved, OnInviteCancelled);
                ScrollPanel.AddChild(itemGO.transform);
                itemGO.transform.localScale = Vector3.one;
                itemGO.transform.localPosition = Vector3.zero;
            }
            ScrollPanel.Reposition();
        }
        else {
            NoRequestsLabel.gameObject.SetActive(true);
        }
    }

    public void OnInviteApproved(GuildPendingInviteItem item) {
        // A full guild rejects the approval locally with an error flyup and makes no server call.
        if (GameState.Player.Guild.IsFull()) {
            ServiceLocator.UIManager.ShowFlyupText(JB.Loc("guild_cant_accept_invite_full"), FlyupTextBehavior.ERROR, "FlyupText");
            return;
        }

        GuildMember member = item.Member;

        WaitingScreen.OpenScreen(JB.Loc("loading"));
        GameState.Player.Guild.acceptInvite(member, HandleInviteApprovalResponse);
    }

    public void HandleInviteApprovalResponse(GuildMember member, string result) {
        // Everything here runs after the waiting screen closes. The roster is marked dirty
        // whatever the result, and both OK and AlreadyAccepted count as success.
        WaitingScreen.CloseScreen(() => {
            ServiceLocator.Guilds.RosterDirty = true;

            if (result == "OK" || result == "AlreadyAccepted") {
                ServiceLocator.Stats.Count("guild", "member", "invited_approved");
                ServiceLocator.UIManager.ShowFlyupText(JB.LocWithParams("guild_approved_invite", Hash.Create("screenName", member.ScreenName)), FlyupTextBehavior.DEFAULT, "FlyupText");
            }
            else {
                // Any other result string is appended to a localization key, so each server result
                // needs its own message key.
                ServiceLocator.UIManager.ShowFlyupText(JB.Loc("guild_approved_invite_failed_" + result), FlyupTextBehavior.ERROR, "FlyupText");
            }

            RefreshMembers();
        });
    }

    /// <summary>
    /// Declining records a stat, calls declineInvite without waiting for a reply, and redraws the
    /// list at once.
    /// </summary>
    public void OnInviteCancelled(GuildPendingInviteItem item) {
        ServiceLocator.Stats.Count("guild", "member", "invited_reject");
        GameState.Player.Guild.declineInvite(item.Member);
        RefreshMembers();
    }
}
