/*
 * Drives the guild search tab: it shows recommended guilds when the player has none, runs name
 * searches, and slides to a detail view for a chosen guild from which the player can join. Search
 * and recommendation results both go through RenderGuilds into the grid, and LastSearchValue and
 * DidSearch decide which late replies are still shown. Clicking a result reuses one
 * GuildViewInterior, tweens this panel sideways and starts the roster load when the tween ends;
 * the back button tweens it home and re-shows the hidden results. A join is checked locally, then
 * sent as a JoinGuildTransaction handled in HandleJoinResult.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuildSearchInterior : IGuildInterior {

	public UILabel SearchTitleLabel;
	public UILabel SearchButtonLabel;

	public UIInput SearchBox;

	public UILabel SearchStatusLabel;

	public UIGrid ScrollPanel;
	public GameObject ScrollRoot;

	public GameObject DetailsContainerGO;
	public GuildViewInterior ViewInterior;

	public GuildDigest GuildBeingViewed;

    /// <summary>
    /// Holds the row objects made by the latest RenderGuilds, so TapContentsOff and TapContentsOn
    /// can hide and show them while the detail view is in front.
    /// </summary>
    public List<GameObject> CurrentResults = new List<GameObject>();
	/// <summary>
	/// Makes recommendations load only once per instance, the first time the tab is shown while the
	/// player is guildless.
	/// </summary>
	protected bool HasLoadedRecommendedGuilds = false;

	/// <summary>
	/// Set by the first real search. After that, late recommendation replies are dropped and
	/// showing the tab no longer clears the status label.
	/// </summary>
	protected bool DidSearch = false;

	public string LastSearchValue;

	public override void Setup(GuildManagementPopup parent) {
		base.Setup(parent);
        DoLocalize();
    }

    public override void OnBecameVisible() {
		ScrollRoot.GetComponent<UIPanel>().bottomAnchor.target = Parent.transform;
		ScrollRoot.GetComponent<UIPanel>().bottomAnchor.absolute = 0;
		ScrollRoot.GetComponent<UIPanel>().UpdateAnchors();

        // A player already in a guild gets no recommendations. The status label is cleared only
        // while no search has run, so a search's status stays visible.
        if (GameState.Player.Guild == null && !HasLoadedRecommendedGuilds) {
            HasLoadedRecommendedGuilds = true;
            LoadRecommendedGuilds();
        } else if(!DidSearch) {
			this.SearchStatusLabel.text = string.Empty;
		}

		this.SearchBox.suppressDeselect = true;
		this.SearchBox.suppressSelect = true;
	}

    public void LoadRecommendedGuilds() {
        SearchStatusLabel.text = JB.Loc("Loading");
        ServiceLocator.Guilds.GetGuildRecommendations(OnGotGuildRecommendations);
    }

    /// <summary>
    /// Dropped once a search has been made, so a slow recommendation reply cannot overwrite search
    /// results.
    /// </summary>
    public void OnGotGuildRecommendations(List<GuildDigest> digests) {
        if (DidSearch) {
            return;
        }

        RenderGuilds(digests);
    }

    public void DoLocalize() {
        SearchTitleLabel.text = JB.Loc("guild_search_alliance_label");
        SearchButtonLabel.text = JB.Loc("guild_search_label");
        SearchStatusLabel.text = string.Empty;

        // The prompt text is also written as the value, which is why OnSearchClicked treats that
        // text as an empty search.
        SearchBox.value = SearchBox.defaultText = JB.Loc("guild_search_input_prompt");
    }

    public void OnPlayerClicked(GuildMemberItem item) {
        GuildMemberDetails interior = ServiceLocator.UIManager.OpenPopupImmediate<GuildMemberDetails>("GuildPlayerDetailsInterior", true, false);

        bool viewingOwnGuild = false;

        // GuildBeingViewed is set in OnGuildListItemClicked before any member row can exist. The
        // flag tells the details popup whether the player belongs to the viewed guild.
        if (GameState.Player.Guild != null && GuildBeingViewed.GuildId == GameState.Player.Guild.GuildId) {
            viewingOwnGuild = true;
        }

        interior.Setup(item.Member, viewingOwnGuild, OnMemberActionTaken);
    }

    public void OnMemberActionTaken() {
    }

    public void OnSearchClicked() {
		string searchValue = SearchBox.value.Trim();

        if (searchValue == string.Empty || searchValue == JB.Loc("guild_search_input_prompt")) {
            ServiceLocator.UIManager.ShowFlyupText(JB.Loc("guild_validation_failed_EnterName"), FlyupTextBehavior.ERROR, "FlyupText");
            return;
        }

		// Repeating the previous search text is ignored, which leaves the current results in
		// place.
		if (searchValue == LastSearchValue) {
			return;
		}

		// Set before the request so HandleSearchResults can discard replies to older searches;
		// searching A and then B drops A's late reply.
		LastSearchValue = searchValue;

        ClearSearchContents();
        DidSearch = true;

        ServiceLocator.Stats.Count("guild", "search", "start");

		SearchStatusLabel.text = JB.Loc("searching");

        // The transaction carries its search value back, so the reply can be matched against
        // LastSearchValue.
        new GuildSearchTransaction(searchValue) {
            SuccessCallback = HandleSearchResults
        }.queue();
	}

	public void ClearSearchContents() {
		foreach (Transform listTransform in ScrollPanel.GetChildList()) {
			ScrollPanel.RemoveChild(listTransform);
			DestroyImmediate(listTransform.gameObject);
		}
	}

	/// <summary>
	/// Called on a 0.5 second timeout, matching the 0.5 second slide-out, so the rows vanish only
	/// once the panel has moved away.
	/// </summary>
	public void TapContentsOff() {
		foreach(GameObject go in CurrentResults) {
			go.SetActive(false);
		}
    }

	/// <summary>
	/// Shows the rows again and fades the scroll root in over 0.15 seconds, undoing the zero alpha
	/// set in OnDetailsBackClicked.
	/// </summary>
	public void TapContentsOn() {
		foreach(GameObject go in CurrentResults) {
			go.SetActive(true);
		}

		TweenUtil.FadeIn(ScrollRoot, 0.15f);
    }

	/// <summary>
	/// Clears the grid and replaces CurrentResults with a fresh list, so later toggles touch only
	/// this call's rows; an empty list leaves an empty grid.
	/// </summary>
	public void RenderGuilds(List<GuildDigest> guilds) {
		SearchStatusLabel.text = string.Empty;

		ClearSearchContents();

        CurrentResults = new List<GameObject>();

		foreach (var guild in guilds) {
			GameObject itemGO = ServiceLocator.ResourceCache.FetchPrefabFromDisk("GuildListItem");
            CurrentResults.Add(itemGO);

            itemGO.GetComponent<GuildListItem>().Setup(guild, OnGuildListItemClicked);
			ScrollPanel.AddChild(itemGO.transform);
			itemGO.transform.localScale = Vector3.one;
			itemGO.transform.localPosition = Vector3.zero;
		}
        ScrollPanel.Reposition();
	}

	public void OnGuildListItemClicked(GuildListItem item) {
		// The detail view is created on the first click and reused afterwards. Its scroll panel is
		// anchored to the parent popup's bottom, like this tab's own list.
		if(ViewInterior == null) {
			GameObject viewResource = ServiceLocator.ResourceCache.FetchPrefabFromDisk("GuildDetailsPreviewInterior");
			ViewInterior = viewResource.GetComponent<GuildViewInterior>();

			DetailsContainerGO.AddChild(viewResource);
			viewResource.transform.localScale = Vector3.one;
			viewResource.transform.localPosition = Vector3.zero;

			ViewInterior.ScrollRoot.GetComponent<UIPanel>().bottomAnchor.target = Parent.transform;
			ViewInterior.ScrollRoot.GetComponent<UIPanel>().bottomAnchor.absolute = 0;
			ViewInterior.ScrollRoot.GetComponent<UIPanel>().UpdateAnchors();
		}

		// Setup resets the view and clears its roster but does not load it; loading starts from
		// the tween's onComplete.
		ViewInterior.Setup(item.Digest, OnDetailsBackClicked, OnDetailsJoinClicked, OnPlayerClicked);
		GuildBeingViewed = item.Digest;

		var tweenVars = new Hashtable();
		tweenVars["position"] = new Vector3(-970f, 0f, -1f);
		tweenVars["time"] = 0.5f;
		tweenVars["isLocal"] = true;
		tweenVars["easetype"] = iTween.EaseType.easeInQuint;
		// iTween calls this method by name on this object when the move finishes, so renaming
		// BeginLoadingGuildRoster stops the roster from loading.
		tweenVars["onComplete"] = "BeginLoadingGuildRoster";

		ServiceLocator.CoroutineEngine.SetTimeout(0.5f, TapContentsOff);
		iTween.MoveTo(this.gameObject, tweenVars);
	}

    public void BeginLoadingGuildRoster() {
		ViewInterior.BeginGuildLoad();
    }

    public void OnDetailsBackClicked() {
		var tweenVars = new Hashtable();
		tweenVars["position"] = Vector3.zero;
		tweenVars["time"] = 0.5f;
		tweenVars["isLocal"] = true;
        tweenVars["easetype"] = iTween.EaseType.easeInQuint;

        iTween.MoveTo(this.gameObject, tweenVars);
        // Alpha is zeroed at once so the list stays invisible during the return move;
        // TapContentsOn restores it after 0.5 seconds.
        this.ScrollRoot.GetComponent<UIPanel>().alpha = 0f;
        ServiceLocator.CoroutineEngine.SetTimeout(0.5f, TapContentsOn);
    }

    public void OnDetailsJoinClicked() {
		// Full guilds and unmet honor requirements are refused locally with a flyup before any
		// request is sent.
		if (GuildBeingViewed.IsFull) {
            ServiceLocator.UIManager.ShowFlyupText(JB.Loc("guild_join_full"), FlyupTextBehavior.ERROR, "FlyupText");
			return;
		}

		// The player's honor is read from the e_resource_pvp_trophy resource and truncated to int
		// before it is compared with MinTrophies.
		int honor = (int)GameState.Player.GetResourceValue("e_resource_pvp_trophy");
		if (honor < GuildBeingViewed.MinTrophies) {
			ServiceLocator.UIManager.ShowFlyupText(JB.LocWithParams("guild_join_min_honor", Hash.Create("honor", GuildBeingViewed.MinTrophies.ToString("N0"))), FlyupTextBehavior.ERROR, "FlyupText");
			return;
		}

        WaitingScreen.OpenScreen(JB.Loc("loading"));
        new JoinGuildTransaction(GuildBeingViewed.GuildId, GuildBeingViewed.GuildName) {
            SuccessCallback = HandleJoinResult
        }.queue();
    }

    public void HandleJoinResult(BaseTransaction bxact) {
        WaitingScreen.CloseScreen(() => {

            JoinGuildTransaction txn = (JoinGuildTransaction)bxact;

            // OK means the player has joined. Guild state is marked for refresh and the membership
            // timestamp is set to projected server time in seconds. This popup then closes, a
            // fresh GuildManagementPopup is queued and guild chat is joined.
            if (txn.ErrorMessage == "OK") {
                ServiceLocator.Stats.Count("guild", "member", "joined");
                ServiceLocator.Guilds.GuildSigilDirty = true;
                ServiceLocator.Guilds.MembersUpdateTimestamp = ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0;

                ServiceLocator.UIManager.ShowFlyupText(JB.LocWithParams("guild_join_successful", Hash.Create("guildName", txn.GuildName)), FlyupTextBehavior.DEFAULT, "FlyupText");

                Parent.Close();

                var interior = ServiceLocator.UIManager.QueuePopup<GuildManagementPopup>("GuildPopup", true, true, -1);
                interior.Setup();
                ServiceLocator.Chat.JoinGuildChat(GameState.Player.Guild.RealTimeChannel);
                ServiceLocator.SoundManager.PlayClip("HB Title_Up_Bonus Stinger v1");
            }
            else if (txn.ErrorMessage == "Pending") {
                OnDetailsBackClicked();

                ServiceLocator.Stats.Count("guild", "member", "join_pending");
                GameState.Player.GuildInviteSent.Add(txn.GuildId);
                ServiceLocator.UIManager.ShowFlyupText(JB.LocWithParams("guild_join_pending", Hash.Create("guildName", txn.GuildName)), FlyupTextBehavior.DEFAULT, "FlyupText");
            }
        });
    }

    public void HandleSearchResults(BaseTransaction bxact) {
		// The callback may still arrive after this interior has been destroyed.
		if (this == null) {
			return;
		}

		var txn = (GuildSearchTransaction)bxact;
		// Replies to any search other than the latest one are ignored.
		if (txn.SearchValue != LastSearchValue) {
			return;
		}

        // With zero results, the grid stays empty because OnSearchClicked already cleared it, and
        // a not-found message is shown.
        if (txn.Guilds.Count > 0) {
            ServiceLocator.Stats.Count("guild", "search", "results");
			SearchStatusLabel.text = string.Empty;
            RenderGuilds(txn.Guilds);
		}
		else {
            ServiceLocator.Stats.Count("guild", "search", "not_found");
            SearchStatusLabel.text = JB.Loc("guild_no_results_found");
		}
	}
}
