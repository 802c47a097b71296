/*
 * Drives the event leaderboard popup for one event template. Init fills the titles, descriptions,
 * prize art, upsell and deep link from the template's EventComponent, with overrides winning over
 * localized keys built from the template id. Init then renders cached standings or fetches fresh
 * ones first. FixedUpdate throttles a once-per-second ticker that counts down to the event end.
 * When the event ends or starts paying out, the ticker switches the popup into its "event over"
 * layout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventLeaderboardPopup : PopupBehavior
{
	protected string eventEntityTemplateId;
	public UILabel TitleLabel;
	public UILabel DurationTimer;
	public UILabel LeaderboardLabel;
	public UIGrid ScrollPanel;
	public UILabel LoadingLabel;
	public GameObject ScrollRoot;
    public GameObject[] UpsellItemContainers;
    public UILabel[] UpsellItemNames;
    public UILabel UpsellPrice;
    public UISprite UpsellRoot;
    public UILabel UpsellSlashPrice;
	public GameObject EventBannerContainer;
	public GameObject DeepLinkButton;
	public UILabel EventDescription;
	public UILabel EventSubDescription;
	public UISprite EventDeepLinkIcon;
	public UILabel EventDeepLinkLabel;
	public UILabel PrizeHeader;
	public GameObject PrizeHeaderBanner;
	public GameObject PrizeContainer;
	public UILabel PrizeBannerLabel;

	/// <summary>
	/// Set once the countdown reaches zero. It stops further countdown work and picks "Complete"
	/// over "Active" in the stats counts.
	/// </summary>
	private bool isOver = false;
	private bool isPayingOut = false;
	/// <summary>
	/// Client time, in seconds, before which FixedUpdate skips the ticker. Starting at 0 makes the
	/// first call run at once.
	/// </summary>
	private double nextUpdateQuestTime = 0;



	public void Init(string eventETID)
	{
		eventEntityTemplateId = eventETID;
		UnityEngine.GameObject eventEntityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(eventEntityTemplateId);
		EventComponent eve = eventEntityTemplate.GetComponent<EventComponent>();
        
		TitleLabel.text = string.IsNullOrEmpty(eve.EventTitleOverride) ?
			JB.Loc(eventEntityTemplateId + "_title")
			: eve.EventTitleOverride;
		
	    LoadingLabel.text = JB.Loc("pvp_leaderboard_loading");

        // With no LTO package, the upsell area is collapsed to zero height and anchors, as well as
        // hidden.
        if (string.IsNullOrEmpty(eve.LTOPackage))
        {
        	UpsellRoot.height = 0;
        	UpsellRoot.bottomAnchor.absolute = 0;
            UpsellRoot.topAnchor.absolute = 0;
			UpsellRoot.enabled = false;
        	UpsellRoot.gameObject.SetActive(false);
        }

        ServiceLocator.ResourceCache.Create(eventEntityTemplate.GetComponent<AssetComponent>().Profile,
                                            EventBannerContainer, (out_go) => {
            this.EventBannerContainer.AddChild(out_go);
            out_go.transform.localPosition = Vector3.zero;
            out_go.transform.localScale = Vector3.one;
        }
        );

		EventDescription.text = string.IsNullOrEmpty(eve.DescribeTextOverride) ?
			JB.Loc(eventEntityTemplateId+"_desc")
			: eve.DescribeTextOverride;
		EventSubDescription.text = string.IsNullOrEmpty(eve.DescribeSubTextOverride) ?
			JB.Loc(eventEntityTemplateId+"_subdesc")
				:eve.DescribeSubTextOverride;

		LeaderboardLabel.text = JB.Loc("leaderboard");

		// The prize banner is hidden only when there is neither a localized "_prizebanner" key nor
		// an override.
		if (!JB.HasKey(eventEntityTemplateId+"_prizebanner") && string.IsNullOrEmpty(eve.PrizeBannerLabel)) {
			PrizeBannerLabel.transform.parent.gameObject.SetActive(false);
		} else {
		    PrizeBannerLabel.text = string.IsNullOrEmpty(eve.PrizeBannerLabel) ?
			    JB.Loc(eventEntityTemplateId+"_prizebanner")
				    : eve.PrizeBannerLabel;
		}

		if (string.IsNullOrEmpty (eve.DeepLink)) {
			DeepLinkButton.SetActive (false);
		} else {
			EventDeepLinkLabel.text = string.IsNullOrEmpty(eve.DeepLinkTextOverride) ?
				JB.Loc(eventEntityTemplateId+"_subdesc")
				: eve.DeepLinkTextOverride;
			EventDeepLinkIcon.spriteName = eve.DeepLinkIconName;
		}

		GameObject chaseTemplate =
			ServiceLocator.EntityTemplates.getEntityTemplateByName(eve.ChaseEntity);

		// A chase entity that has a stats class is shown as a hero portrait; anything else falls
		// back to its icon asset.
		if (chaseTemplate.
		    HasComponent<StatisticsComponent>() &&
		        !string.IsNullOrEmpty(
			        chaseTemplate.GetComponent<StatisticsComponent>().Class)) {
			GameObject hero = ServiceLocator.ResourceCache.FetchPrefabFromDisk("HeroPortrait");
			HeroPortrait hp = hero.GetComponent<HeroPortrait>();
			hp.Depth = 4;
			hp.InitWithStatsComp(
                chaseTemplate.GetComponent<StatisticsComponent>());
			PrizeContainer.AddChild(hero);
			hero.transform.localPosition = Vector3.zero;
			hero.transform.localScale = Vector3.one;
		} else {
			ServiceLocator.ResourceCache.Create(chaseTemplate.GetComponent<AssetComponent>().Icon, PrizeContainer,
				(out_go) => {
					PrizeContainer.AddChild(out_go);
					out_go.GetComponent<UIWidget>().depth = 4;
					out_go.transform.localPosition = Vector3.zero;
					out_go.transform.localScale = Vector3.one;
				}
			);
		}

		if (!string.IsNullOrEmpty(eventEntityTemplate.GetComponent<AssetComponent>().Promo)) {
			ServiceLocator.ResourceCache.Create(eventEntityTemplate.GetComponent<AssetComponent>().Promo,
				PrizeHeaderBanner, (go) => {
					PrizeHeaderBanner.AddChild(go);
					go.GetComponent<UIWidget>().depth = 4;
					go.transform.localPosition = Vector3.zero;
					go.transform.localScale = Vector3.one;
				}
			);
		}

		// When a reload is needed, the dirty flag is cleared before the request is queued. The
		// rows are built only in the success callback, so the loading label stays up until then.
		// Otherwise the rows are built at once from the cache.
		if (ServiceLocator.EventManager.NeedToLoadLeaderboard) {
			ServiceLocator.EventManager.LeaderboardDirty = false;
			LoadingLabel.gameObject.SetActive(true);
			LoadingLabel.text = JB.Loc("pvp_leaderboard_loading");

			new ROGetEventLeaderboardTransaction() {
				SuccessCallback = (transaction) => {
                    LoadingLabel.gameObject.SetActive(false);
					RenderLeaderboard();
                }
			} .queue();
		} else {
			RenderLeaderboard();
		}

		// Running the ticker here sets isOver before the open is counted, so an already-ended
		// event is counted as "Complete".
		FixedUpdate();

        if (isOver) {
			ServiceLocator.Stats.Count("Events.Open", "Complete", eventEntityTemplateId);
        } else {
			ServiceLocator.Stats.Count("Events.Open", "Active", eventEntityTemplateId);
        }

		ServiceLocator.UIManager.OnPopupReady(this);
	}

	public void SetupEventOver()
	{
        // Switches to the ended layout by removing the upsell, deep link and prize header. It also
        // replaces the descriptions and clears the countdown text.
        this.UpsellRoot.height = 0;
        this.UpsellRoot.enabled = false;
        this.UpsellRoot.gameObject.SetActive(false);
		DeepLinkButton.SetActive(false);

        this.PrizeHeader.text = string.Empty;

        // Event rank is one-based, as is the position shown.
        var pos = ServiceLocator.EventManager.GetPlayerRankInEvent(eventEntityTemplateId);
        
        if (!ServiceLocator.EventManager.IsEventPayingOut(eventEntityTemplateId)) {
			EventDescription.text = JB.Loc("event_paying_desc");
			EventSubDescription.text = JB.Loc("event_paying_subdesc");
        } else {
            this.isPayingOut = true;
			EventDescription.text = JB.Loc("event_over_desc");
			// The position is formatted with N0, so rank 1234 reads "1,234" in a comma-grouping
			// culture.
			EventSubDescription.text = JB.LocWithParams("event_over_subdesc", 
                                                        Hash.Create(
                                                                "position", pos.ToString("N0")));
            
        }

        LeaderboardLabel.text = JB.Loc("event_over_leaderboard");
		DurationTimer.text = string.Empty;
	}

	public void RunDeepLink()
	{
		GameObject eventEntityTemplate =
			ServiceLocator.EntityTemplates.getEntityTemplateByName(eventEntityTemplateId);
		EventComponent eve = eventEntityTemplate.GetComponent<EventComponent>();
		if (!string.IsNullOrEmpty (eve.DeepLink)) {
			ServiceLocator.UIHookManager.QueueHooks(eve.DeepLink, true);
		}
	}

	public void ShowPrize()
	{
        if (isOver) {
			ServiceLocator.Stats.Count("Events.ViewPrizes", "Complete", eventEntityTemplateId);
        } else {
			ServiceLocator.Stats.Count("Events.ViewPrizes", "Active", eventEntityTemplateId);
		}

		EventPrizePopup eventPrizePopup =
			ServiceLocator.UIManager.OpenPopupImmediate<EventPrizePopup>("EventPrizesPopup");
		eventPrizePopup.Init(eventEntityTemplateId);
	}

	public void FixedUpdate()
	{
		// Skips the ticker until one second after its last run, so the countdown text refreshes
		// about once per second, not on every physics step.
		if (ServiceLocator.time.clientAbsoluteTimeInSeconds > nextUpdateQuestTime) {
			nextUpdateQuestTime = ServiceLocator.time.clientAbsoluteTimeInSeconds + 1.0;

			UpdateTickers();
		}
	}

	protected void UpdateTickers()
	{
		GameObject eventEntityTemplate =
			ServiceLocator.EntityTemplates.getEntityTemplateByName(eventEntityTemplateId);
		EventComponent eve = eventEntityTemplate.GetComponent<EventComponent>();

		if (!isOver) {
			// Server time is converted from milliseconds to seconds to match EventEndTime. For
			// example, an end of 1000 s and a current time of 940 s leave 60 s on the timer.
			double currentTime = (double)ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0;
			double durationUntil = eve.EventEndTime - currentTime;
			if (durationUntil > 0) {
				DurationTimer.text =
					JB.LocWithParams("event_ends_in", Hash.Create("time", 
                                                                  Util.FormatTime(durationUntil)));
            } else {
				// Setting isOver first keeps the ended layout from being applied on every later
				// tick through this branch.
				isOver = true;
				SetupEventOver();
			}
		}

        // Payout is checked apart from the countdown, so the ended layout can also be applied by
        // this check, even during the same tick as the countdown switch.
        if (!isPayingOut) {
            if (ServiceLocator.EventManager.IsEventPayingOut(eventEntityTemplateId)) {
                this.isPayingOut = true;
                this.SetupEventOver();
            }
        }
	}

	public void RenderLeaderboard()
	{
		List<PlayerSocial> topCache = ServiceLocator.EventManager.GetEventTopLB(eventEntityTemplateId);
		var eventKey = ServiceLocator.EventManager.GetEventKey(eventEntityTemplateId);

		// With no top list, the loading label stays visible showing the empty message, and no rows
		// or neighbor section are built.
		if (topCache == null) {
			LoadingLabel.text = JB.Loc("event_lb_empty");
			return;
		}

		LoadingLabel.gameObject.SetActive(false);

		// i counts only the rows actually shown, so ranks are packed. For the list [A:5, B:0,
		// C:3], A shows as 1 and C as 2, and B is dropped.
		int i = 0;
		for (int j = 0; j < topCache.Count; j++) {
			
			// && binds tighter than ||, so a row is kept if it has a positive score for this event
			// key, or if it belongs to the local player whatever the score.
			if (topCache[j].EventScores != null && topCache[j].EventScores.ContainsKey(eventKey) && topCache[j].EventScores[eventKey] > 0 ||
			    topCache[j].PlayerId == GameState.Authentication.PlatformUserId) {
				GameObject entry = ServiceLocator.ResourceCache.FetchPrefabFromDisk("EventLeaderboardItem");
				entry.GetComponent<EventLeaderboardEntry>().Setup(i, eventEntityTemplateId, topCache[j]);
				ScrollPanel.AddChild(entry.transform);
				entry.transform.localScale = Vector3.one;
				entry.transform.localPosition = Vector3.zero;
				i++;
			}
		}

		List<PlayerSocial> neighborCache =
			ServiceLocator.EventManager.GetEventNeighborLB(eventEntityTemplateId);

		if (neighborCache != null) {
            int playerRank = ServiceLocator.EventManager.GetPlayerRankInEvent(eventEntityTemplateId);
            // The neighbor block appears only when the player's one-based rank lies beyond the top
            // list, meaning the player is not already listed above.
            if (playerRank > topCache.Count) {
				GameObject entry =
					ServiceLocator.ResourceCache.FetchPrefabFromDisk("EventLeaderboardDivider");
				ScrollPanel.AddChild(entry.transform);
				entry.transform.localScale = Vector3.one;
				entry.transform.localPosition = Vector3.zero;

				int neighborRank = ServiceLocator.EventManager.GetEventNeighborRank(eventEntityTemplateId);

				for (int l = 0; l < neighborCache.Count; l++) {
					// This skips neighbors whose rank falls inside the top list. With 50 top rows
					// and a neighbor rank of 48, rows l=0..2 (ranks 48 to 50) are skipped and l=3
					// (rank 51) is shown.
					if (l + neighborRank > topCache.Count) {


						if ( neighborCache[l].EventScores != null && neighborCache[l].EventScores.ContainsKey(eventKey) && neighborCache[l].EventScores[eventKey] > 0 ||
						    neighborCache[l].PlayerId == GameState.Authentication.PlatformUserId) {
							entry = ServiceLocator.ResourceCache.FetchPrefabFromDisk("EventLeaderboardItem");
							// Row l's rank is l + neighborRank, one-based; Setup takes it zero-based.
							entry.GetComponent<EventLeaderboardEntry>().Setup(l +
								neighborRank - 1,
								eventEntityTemplateId,
								neighborCache[l]);
							ScrollPanel.AddChild(entry.transform);
							entry.transform.localScale = Vector3.one;
							entry.transform.localPosition = Vector3.zero;
						}
					}
				}
			}
		}

		// The grid is repositioned after a 0.1 s timeout, and then the scroll root fades in over
		// 0.25 s.
		MonoBehaviorExtensions.SetTimeout(ServiceLocator.CoroutineEngine, 0.1f, () => {
			ScrollPanel.Reposition();
			TweenUtil.FadeIn(ScrollRoot, 0.25f);
		});
	}

}
