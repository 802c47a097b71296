/*
 * Shows the details of one guild from a GuildDigest and, on request, its member roster. Setup
 * fills the labels, sets the join button state, clears old rows and redraws the sigil, but it does
 * not load members. BeginGuildLoad records the guild id and sends a GuildLoadTransaction, and
 * OnGuildLoaded adds a ranked row per member only if that id still matches. Back, join and player
 * taps are forwarded to callbacks given to Setup.
 */
using UnityEngine;
using System;

public class GuildViewInterior : MonoBehaviour {

	protected Callback BackCallback;
    protected Callback JoinCallback;
	protected GuildMemberItemClickHandler ViewCallback;

	public UILabel GuildLabel;
	public UILabel PolicyLabel;
	public UILabel RequiredHonorLabel;
	public UILabel MembersLabel;
	public UILabel TotalHonorLabel;
	public UILabel DescriptionLabel;
	public UILabel JoinLabel;

	public GameObject BackButtonGO;
	public GameObject JoinButtonGO;
	public UILabel JoinPendingLabel;

	public UILabel LoadingLabel;

	public UIGrid ScrollPanel;
	public GameObject ScrollRoot;

	/// <summary>
	/// Id of the guild whose roster was last requested. Setup resets it to null, so any reply still
	/// in flight is then ignored.
	/// </summary>
	public string GuildLoaded;
	public GuildDigest Digest;

	public GameObject BannerRoot;
	public GuildSigil Sigil;

    public void Setup(GuildDigest digest, Callback OnBackCallback, Callback OnJoinCallback, GuildMemberItemClickHandler OnViewPlayerClicked) {
		BackCallback = OnBackCallback;
        JoinCallback = OnJoinCallback;
		ViewCallback = OnViewPlayerClicked;
		Digest = digest;
		GuildLoaded = null;

		GuildLabel.text = digest.GuildName;
		DescriptionLabel.text = digest.Description;
		PolicyLabel.text = JB.LocWithParams("guild_details_policy_type", Hash.Create("policy", digest.Policy));
        MembersLabel.text = JB.LocWithParams("guild_details_members_label", Hash.Create("count", digest.MemberCount.ToString("N0"),
            "capacity", digest.Capacity.ToString("N0")));
		TotalHonorLabel.text = JB.LocWithParams("guild_details_total_honor", Hash.Create("honor", digest.TotalHonor.ToString("N0")));

		// A MinTrophies of zero or less shows the no-requirement text.
		if (digest.MinTrophies > 0) {
			RequiredHonorLabel.text = JB.LocWithParams("guild_details_required_honor", Hash.Create("honor", digest.MinTrophies.ToString("N0")));
		} else {
			RequiredHonorLabel.text = JB.Loc("guild_details_required_honor_none");
        }

		// If you are in a guild you always see buttons as disabled, something else will nav away.
		if (GameState.Player.Guild != null) {
			JoinButtonGO.SetActive(false);
			JoinPendingLabel.gameObject.SetActive(false);
		}
		else {
			// If a join request is pending show the "Request Sent" status, lose the button.
			if (GameState.Player.GuildInviteSent.Contains(digest.GuildId)) {
				JoinButtonGO.SetActive(false);
				JoinPendingLabel.gameObject.SetActive(true);
				JoinPendingLabel.text = JB.Loc("guild_details_request_sent");
			} else {
				JoinButtonGO.SetActive(true);
				JoinPendingLabel.gameObject.SetActive(false);
			}
        }

        LoadingLabel.text = JB.Loc("Loading");

        // Clear old contents
        foreach (Transform listTransform in ScrollPanel.GetChildList()) {
            ScrollPanel.RemoveChild(listTransform);
            DestroyImmediate(listTransform.gameObject);
        }

		// The previous sigil is destroyed first, because Render always adds a fresh object under
		// BannerRoot.
		if (Sigil != null) {
			Destroy(Sigil.gameObject);
		}

		Sigil = GuildSigil.Render(BannerRoot, digest, -1);
    }

    public void BeginGuildLoad() {
        // Set before the request is queued so that OnGuildLoaded can match the reply.
        GuildLoaded = Digest.GuildId;

        // Clear old contents
        foreach (Transform listTransform in ScrollPanel.GetChildList()) {
            ScrollPanel.RemoveChild(listTransform);
            DestroyImmediate(listTransform.gameObject);
        }

        new GuildLoadTransaction(Digest.GuildId) {
            SuccessCallback = OnGuildLoaded
        }.queue();
    }

    public void OnGuildLoaded(BaseTransaction bxact) {
        var txn = (GuildLoadTransaction)bxact;

        // Drops the reply if this object has been destroyed, or if a different guild has since
        // been set up or loaded.
        if (this == null || GuildLoaded != txn.GuildId) { return; }

        LoadingLabel.text = string.Empty;

        // A null GuildLoaded clears the loading text but adds no rows.
        if (txn.GuildLoaded != null) {
            var guild = txn.GuildLoaded;
            var members = guild.SortedMembers;
            // rank counts from 0 in SortedMembers order, so the first member gets the first-place
            // banner in GuildMemberItem.
            int rank = 0;

            foreach (var member in members) {
                GameObject itemGO = ServiceLocator.ResourceCache.FetchPrefabFromDisk("GuildPlayerListItem");
                itemGO.GetComponent<GuildMemberItem>().Setup(member, rank, OnPlayerClicked);
                ScrollPanel.AddChild(itemGO.transform);
                itemGO.transform.localScale = Vector3.one;
                itemGO.transform.localPosition = Vector3.zero;
                rank++;
            }
            ScrollPanel.Reposition();
        }
    }

    /// <summary>
    /// GuildSearchInterior passes its OnPlayerClicked here, which opens the member details popup.
    /// </summary>
    public void OnPlayerClicked(GuildMemberItem item) {
        if (ViewCallback != null) {
			ViewCallback(item);
        }
    }

    public void OnBackClicked() {
        if (BackCallback != null) {
            BackCallback();
        }
    }

    public void OnJoinClicked() {
        if (JoinCallback != null) {
            JoinCallback();
        }
    }
}
