/*
 * Drives the town-screen heads-up display: it reads player resources, quests, events, shields and
 * the current limited-time offer from game state and service-locator managers, and writes them
 * into NGUI labels, progress bars and toggled objects. SyncHUD is the full refresh path:
 * InternalUpdate captures target resource values, then UpdateResources either snaps the displays
 * to them or animates toward them with iTween. Update calls UpdateTickers about once per second
 * for timers. PrepHud, ShowHud and HideHud share the isVisible flag with SyncHUD, which forces an
 * immediate refresh while the HUD is hidden. Click handlers open tooltips and set per-tooltip
 * flags, and HideToolTip fades out only the flagged ones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valteren.UI.View;

public class TownHUD : MonoBehaviour
{
	public HUDSubmenu Submenu;
	public ParticleSystem[] ParticleFx;

	[Header("Account Level")]
	public GameObject AccountLevelRoot;
	public UILabel AccountLevel;
	public UIProgressBar AccountXPBar;

	[Header("Coin")]
	public GameObject CoinIcon;
	public UIProgressBar CoinBar;
	public UILabel CoinLabel;
	public UILabel CoinCapLabel;
	public GameObject CoinRootGO;
	/// <summary>
	/// Value the coin label and bar were last synced to. UpdateResources compares it with
	/// ActualCoinValue to decide whether to animate, and the Start*Sync methods set it equal once a
	/// tween begins. The material, food and premium pairs below follow the same rule.
	/// </summary>
	protected double CurrentCoinValue;
	/// <summary>
	/// Latest coin amount read from player state by InternalUpdate. It is the target of the next
	/// display sync.
	/// </summary>
	protected double ActualCoinValue;

	[Header("Population")]
	public GameObject PopulationRoot;
	public UILabel LevelLabel;
	public UILabel PopulationLabel;
	public UIProgressBar LevelBar;

	[Header("Builders")]
	public GameObject BuilderRoot;
	public UILabel BuildersLabel;
	public GameObject BuildersBtnPlus;

	[Header("Materials")]
	public GameObject MaterialIcon;
	public UIProgressBar MaterialBar;
	public UILabel MaterialLabel;
	public UILabel MaterialCapLabel;
	public GameObject MaterialRootGO;
	protected double CurrentMatsValue;
	protected double ActualMatsValue;

	[Header("Food")]
	public GameObject FoodIcon;
	public UIProgressBar FoodBar;
	public UILabel FoodLabel;
	public UILabel FoodCapLabel;
	public GameObject FoodRootGO;
	protected double CurrentFoodValue;
	protected double ActualFoodValue;

	[Header("Shield")]
	public GameObject ShieldRootGO;
	public GameObject ShieldIcon;
	public UILabel ShieldTimeRemainingLabel;
	public GameObject ShieldToolTipGO;
	public UILabel ShieldToolTipTitleLabel;
	public UILabel ShieldToolTipDetailsLabel;
	
	[Header("Regen Shop")]
	public UIButton ShopButton;
	public UILabel FreeItemsAvailableLabel;
	public GameObject FreeItemsAvailableGO;

	[Header("Quests")]
	public UIButton BuildButton;
	public UIButton QuestButton;
	public GameObject QuestNotStartedButton;
	public GameObject QuestProgressButton;
	public GameObject QuestCompleteButton;
	public UILabel QuestTimeLabel;
	public UIProgressBar QuestProgressBar;
	public GameObject[] QuestPlusIcons;
	
	[Header("PVP/Heroes")]
	public UIButton PvpButton;
	public UIButton HeroesButton;
	public UIButton PvpLeaderboardButton;
	public UILabel PvpLeaderboardLabel;
	public GameObject PVPSettingsButton;
	public GameObject GearNotifIcon;

	[Header("Alliance")]
	public GameObject AllianceButtonGO;
	public UILabel AllianceLabel;
	public GameObject GuildNoMembershipGO;
	public GuildSigil Sigil;
	public GameObject GuildBannerGO;

	[Header("Event")]
	public GameObject EventButton;
	public UILabel EventTimeLabel;
	public GameObject EventIconContainer;

	[Header("PVP Badge")]
	public GameObject PVPAvailableBadgeGO;
	public UILabel PVPAvailableCountLabel;

	[Header("Tool Tips")]
	public GameObject ArchonToolTipGO;
	public UILabel ArchonTooltipValue;
	public UILabel ArchonTooltipHarvesterValue;
	public UILabel ArchonTooltipProtectedValue;
	public UILabel ArchonTooltipRateValue;

	public GameObject CoinToolTipGO;
	public UILabel CoinTooltipValue;
	public UILabel CoinTooltipHarvesterValue;
	public UILabel CoinTooltipProtectedValue;
	public UILabel CoinTooltipRateValue;

	public GameObject FoodToolTipGO;
	public UILabel FoodToolTipValue;
	public UILabel FoodTooltipHarvesterValue;
	public UILabel FoodToolRipRateValue;

	public GameObject PopulationToolTipGO;
	public UILabel PopulationToolTipTotal;
	public UILabel PopulationToolTipOccupied;
	public UILabel PopulationToolTipStrength;
	public UILabel PopulationToolTipAgility;
	public UILabel PopulationToolTipIntellect;

	public GameObject BuildersToolTipGO;
	public UILabel BuildersToolTipFree;
	public UILabel BuildersToolTipBusy;
	public UILabel BuildersToolTipTotal;

	public GameObject InfluenceToolTipGO;
	public UILabel InfluenceToolTipXPNeeded;

	public GameObject LTORootGO;
	public UILabel LTONameLabel;
	public UILabel LTOTimerLabel;
	public UISprite LTONameBackground;
	public GameObject LTOHeaderRootGO;
	public GameObject LTOIconRootGO;

	public GameObject ToolTipInterceptorGO;

	[Header("HUD Tabs")]
	public UISprite BuildingTab;

	/// <summary>
	/// Each *TipVisible flag is set by its click handler when that tooltip fades in. HideToolTip
	/// clears it and fades the tooltip out, so tooltips that are already hidden are not faded
	/// again.
	/// </summary>
	protected bool CoinTipVisible;
	
	protected bool ArchonTipVisible;

	protected bool FoodTipVisible;

	[Header("Shield Visible")]
	protected bool ShieldTipVisible;

	protected bool PopulationTipVisible;

	protected bool BuildersTipVisible;
	protected bool InfluenceTipVisible;

	public UILabel BuildingAvailableLabel;
	public GameObject BuildingGlow;
	public GameObject BuildingAvailableGO;
	public UILabel QuestAvailableCountLabel;
	public GameObject QuestAvailableLabelGO;
	public UILabel QuestAvailableCountInProgressLabel;
	public GameObject QuestAvailableInProgressLabelGO;

	[Header("PVP Stuff")]
	public GameObject PremiumRoot;
	public UIButton PremiumButton;
	public UILabel PremiumLabel;
	protected double CurrentPremiumValue;
	protected double ActualPremiumValue;

	public GameObject FeedbackButton;
	public Tooltip HintTooltip;

	public GameObject BottomLeftContainer;
	public GameObject BottomRightContainer;
	public GameObject TopLeftContainer;
	public GameObject TopRightContainer;
	public GameObject TopCenterContainer;
	public GameObject DevSettingsButton;

	public UILabel UserName;
	public UILabel VersionLabel;

	[System.NonSerialized]
	public bool BlockShow;

	protected double nextUpdateTime;
	/// <summary>
	/// Client absolute time in seconds after which Update runs the next ticker refresh; it is
	/// advanced by one second on each refresh.
	/// </summary>
	protected double nextUpdateQuestTime;
	[System.NonSerialized]
	public bool isVisible;

	/// <summary>
	/// Set once the current event's end time has passed, which stops UpdateTickers from recomputing
	/// its countdown. It is cleared only when GetCurrentEvent selects an active event.
	/// </summary>
	protected bool eventOver;
	protected bool isPaused;
	/// <summary>
	/// First-time-user overlay created by SyncHUD while the player is still in the early-account
	/// conditions. It is destroyed once those conditions end.
	/// </summary>
	protected GameObject FTUEHud;
	/// <summary>
	/// Written by UpdateTickers from the shield timer, and read by OnShieldClicked to choose the
	/// active or inactive tooltip text.
	/// </summary>
	protected bool hasShield;
	/// <summary>
	/// Entity template id of the event shown on the event button, or null when none is active.
	/// </summary>
	protected string currentEventETID;
	/// <summary>
	/// Offer whose icon is currently built under LTOIconRootGO. When CurrentOffer differs from it,
	/// UpdateLTO records a new offering and reloads the icon.
	/// </summary>
	protected LimitedTimeOfferComponent LastRenderedLTO;
	/// <summary>
	/// Event id whose icon was last loaded into EventIconContainer, so the icon is rebuilt only
	/// when the event changes.
	/// </summary>
	protected string lastEventRendered;

	/// <summary>
	/// Blocks SyncHUD and the once-per-second ticker in Update until Resume is called.
	/// </summary>
	public void Pause()
	{
		this.isPaused = true;
	}

	public void Resume()
	{
		this.isPaused = false;
	}

	public void SyncHUD(bool immediate = false)
	{
		// Returns early while the HUD object is inactive or paused. A non-immediate sync during a
		// scene transition is also skipped, but an immediate one still runs.
		if (!this.gameObject.activeSelf || (!immediate && ServiceLocator.SceneManager.IsSceneTransitioning) || this.isPaused)
			return;

		// A hidden HUD has nothing to animate, so its values are snapped instead of tweened.
		if (!this.isVisible)
			immediate = true;

		// InternalUpdate must run before UpdateResources further down. It fills the Actual*Value
		// targets that UpdateResources displays or animates toward.
		InternalUpdate (immediate);

		UpdateTickers ();

		if (!string.IsNullOrEmpty(GameState.Player.ScreenName)) {
			this.UserName.text = GameState.Player.ScreenName;
		}

		// The overlay is created at most once, while it is null, the account level is below 2, the
		// platform-auth preference is not "TRUE" and the platform network is not authenticated.
		// The account level display is hidden while it exists.
		if (this.FTUEHud == null && GameState.Player.AccountLevel < 2 && PlayerPrefs.GetString("ShouldPlatformAuth") != "TRUE" && !ServiceLocator.PlatformGamingNetworkManager.IsAuthenticated())
		{
			this.FTUEHud = ServiceLocator.ResourceCache.FetchPrefabFromDisk("FTUEHUD");
			this.gameObject.AddChild(this.FTUEHud);
			this.FTUEHud.transform.localScale = Vector3.one;
			FTUEHud hud = this.FTUEHud.GetComponent<FTUEHud>();
			hud.Init();
			AccountLevelRoot.SetActive(false);
		}
		else if (GameState.Player.AccountLevel >= 2 || PlayerPrefs.GetString("ShouldPlatformAuth") == "TRUE" || ServiceLocator.PlatformGamingNetworkManager.IsAuthenticated())
		{
			AccountLevelRoot.SetActive(true);
			if (this.FTUEHud != null)
				UnityEngine.Object.Destroy(this.FTUEHud);
		}
		else
		{
			// The early-account conditions still hold and the overlay already exists. It is
			// re-enabled here because FinishHide deactivates it when the HUD is hidden.
			if (this.FTUEHud != null)
				this.FTUEHud.SetActive(true);
		}

		this.PvpLeaderboardLabel.text = GameState.Player.GetResourceValue("e_resource_pvp_trophy").ToString("N0");
		this.PopulationLabel.text = GameState.Player.Heroes.Count.ToString() + "/" + GameState.Player.GetCounterValue("PopulationMax").ToString();

		// Builders shown as free/total. For example, with 3 builders and 1 building upgrading, the
		// label reads "2/3".
		int remainingBuilders = GameState.Map.CurrentlyUpgradingCount;
		int totalBuilders = (int)GameState.Player.GetResourceValue ("e_resource_builders");
		this.BuildersLabel.text = (totalBuilders - remainingBuilders) + "/" + totalBuilders;

		// The submenu needs both the player permission and a visible HUD. This is why ShowHud sets
		// isVisible before it calls SyncHUD.
		this.Submenu.gameObject.SetActive ((GameState.Player.CanSeeSubmenu) && isVisible);

		//Quests
		UpdateQuestButtons ();

		this.AllianceButtonGO.SetActive (false);
		this.PvpLeaderboardButton.gameObject.SetActive(GameState.Player.HasRegisteredForPVP);
		this.PvpLeaderboardLabel.gameObject.SetActive(GameState.Player.HasRegisteredForPVP);

		ShieldRootGO.SetActive(GameState.Player.HasRegisteredForPVP);

		// UpdateLTO runs before GetCurrentEvent at the end of this method. The EventButton state
		// it uses for layout is therefore the one left by the previous sync.
		this.UpdateLTO ();

		this.PvpButton.gameObject.SetActive(GameState.Player.CanSeePVP);
		this.PvpButton.isEnabled = this.IsPvpAvailable;


		ShopButton.gameObject.SetActive(GameState.Player.CanSeeShop);

		bool pvpBadgeActive = false;
		// The badge and its count appear only when at least one match is available; zero or a
		// negative value hides it.
		int pvpAvailable = GameState.Player.GetNumberOfPVPMatchesAvailable();
		if (pvpAvailable > 0)
		{
			PVPAvailableCountLabel.text = pvpAvailable.ToString("N0");
			pvpBadgeActive = true;
			PVPAvailableBadgeGO.SetActive(true);
		}
		else
		{
			PVPAvailableBadgeGO.SetActive(false);
		}

		// With the dev panel enabled, the settings button is active on every path. Outside the
		// editor and the "dev" environment, each child's UISprite alpha is set to 1/255, so the
		// button is nearly invisible but can still be clicked.
		if (GameConstants.ENABLE_DEV_PANEL)
		{
			DevSettingsButton.SetActive(true);

			if (GameConstants.isEditor || GameEnvironment.ENVIRONMENT == "dev") {
				DevSettingsButton.SetActive (true);
			} else {
				DevSettingsButton.SetActive (true);
				List<GameObject> topLeft = DevSettingsButton.GetAllChildren ();
				foreach (GameObject go in topLeft) {
					UISprite sprite = go.GetComponent<UISprite> ();
					sprite.alpha = (1.0f/255.0f);
				}
			}
		}
		else
		{
			DevSettingsButton.SetActive(false);
		}

		// Update these only if we should see their material bar
		PopulationRoot.SetActive(GameState.Player.CanSeePopulation);
		BuildersBtnPlus.SetActive(GameState.Player.CanSeeBuildersUpsell);
		FoodRootGO.SetActive(GameState.Player.CanSeeFood);

		UpdateRegenShopItemsAvailable();
		UpdateBuildingsAvailable();
		// UpdateResources goes after the other widgets and uses the targets InternalUpdate stored
		// at the start of this method.
		UpdateResources(immediate);

		if (GameState.Player.CanSeeEvents) {
			GetCurrentEvent ();
		} else {
			EventButton.SetActive (false);
		}
	}

	/// <summary>
	/// Shows the current limited-time offer only when the player can see PvP and the offer can be
	/// purchased; otherwise the offer root is hidden. Layout depends on how many lines the name
	/// wraps to and on whether the event button is showing.
	/// </summary>
	public void UpdateLTO()
	{
		if (GameState.Player.CanSeePVP)
		{
			if(ServiceLocator.LtoManager.CurrentOffer != null && ServiceLocator.LtoManager.CurrentOffer.CanBePurchased)
			{
				//there is an lto to get dialed up we should render it
				this.LTORootGO.SetActive(true);
				this.LTONameLabel.text = ServiceLocator.LtoManager.CurrentOffer.LtoName;
				// processedText is the label's text after NGUI wrapping. One newline therefore
				// means the name takes two lines.
				int numberOfLines = 1 + LTONameLabel.processedText.CountNewlines();
				if(numberOfLines > 1)
				{
					// Two-line layout: the header moves up and the name background grows from 18
					// to 37 to fit the second line.
					LTORootGO.transform.setLocalY(-242); 
					LTOHeaderRootGO.transform.setLocalY(15); 
					LTONameBackground.SetHeight(37); 
					// The root's Y is set again from the event button state. Without the event
					// button it sits 95 units higher: -147 instead of -242 here, -135 instead of
					// -230 below.
					if(EventButton.activeSelf){
						LTORootGO.transform.localPosition = new Vector3(LTORootGO.transform.localPosition.x,-242,LTORootGO.transform.localPosition.z);
					}else{
						LTORootGO.transform.localPosition = new Vector3(LTORootGO.transform.localPosition.x,-147,LTORootGO.transform.localPosition.z);
					}

				}
				else
				{
					LTORootGO.transform.setLocalY(-230); 
					LTOHeaderRootGO.transform.setLocalY(5); 
					LTONameBackground.SetHeight(18);
					if(EventButton.activeSelf){
						LTORootGO.transform.localPosition = new Vector3(LTORootGO.transform.localPosition.x,-230,LTORootGO.transform.localPosition.z);
					}else{
						LTORootGO.transform.localPosition = new Vector3(LTORootGO.transform.localPosition.x,-135,LTORootGO.transform.localPosition.z);
					}
				}

				// The offering is recorded and the icon rebuilt only when the offer object
				// changes. Repeated syncs of the same offer only redo the layout.
				if(ServiceLocator.LtoManager.CurrentOffer != LastRenderedLTO)
				{
					ServiceLocator.LtoManager.RecordLTOOffered(ServiceLocator.LtoManager.CurrentOffer);
					LastRenderedLTO = ServiceLocator.LtoManager.CurrentOffer;
					AssetComponent asset = LastRenderedLTO.GetComponent<AssetComponent>();
					// Old icons are cleared before the asynchronous load, so a late callback from
					// the previous offer cannot stack with the new icon.
					LTOIconRootGO.DestroyAllChildren();
					ServiceLocator.ResourceCache.Create(asset.Icon, this.LTOIconRootGO, icon => 
						{
							if (icon != null)
							{
								LTOIconRootGO.AddChild(icon);
								icon.transform.localPosition = Vector3.zero;
								icon.transform.localScale = Vector3.one;
								icon.transform.localPosition = Vector3.zero;
								UIWidget iconWidget =  icon.GetComponent<UIWidget>();
								// Width is fixed at 70 and height follows the aspect ratio. Depth
								// 10 draws the icon above the root's other widgets.
								iconWidget.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
								iconWidget.SetWidth(70);
								iconWidget.depth = 10;
							}
						});
					// Fills the timer at once instead of waiting for the next once-per-second
					// tick.
					UpdateLTOTimeLeft();
				}
			}
			else
			{
				this.LTORootGO.SetActive(false);
			}
		}
		else
		{
			this.LTORootGO.SetActive(false);
		}
	}

	public void UpdateLTOTimeLeft()
	{
		// Runs only when the icon root is active and the manager's offer is still the one this HUD
		// rendered. If the offer changed, the next UpdateLTO rebuilds it first.
		if(this.LTOIconRootGO.activeSelf && ServiceLocator.LtoManager.CurrentOffer != null && ServiceLocator.LtoManager.CurrentOffer == this.LastRenderedLTO)
		{
			if(ServiceLocator.LtoManager.CurrentOffer.CanBePurchased)
			{
				this.LTOTimerLabel.text = ServiceLocator.LtoManager.CurrentOffer.TimeLeftLabel;
			}
			else
			{
				// The offer has stopped being purchasable while shown. It is hidden and the
				// manager picks another offer, which the next UpdateLTO shows.
				GameLog.warn("HIDING LTO BECAUSE WE CAN NO LONGER PURCHASE IT");
				LTORootGO.SetActive(false);
				ServiceLocator.LtoManager.PrioritizeAndPickLTO();
			}
		}
	}

	public void OnLTOClicked()
	{
		LTODetailsPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<LTODetailsPopup>("LTOPopup");
		popup.Setup (ServiceLocator.LtoManager.CurrentOffer);
	}

	public void UpdateFoodLabel(double value)
	{
		// Capacity is cast to int for the "/max" suffix. The tint is chosen by comparing capacity
		// with CurrentFoodValue, the stored sync value, not with the animated value passed in.
		int max = (int)GameState.Player.GetResourceValue ("e_resource_food_capacity");
		if (max < this.CurrentFoodValue) {
			FoodLabel.text = "[FFEF6B]" + value.ToString ("N0") + "[FFFFFF]/" + max;
		} else {
			FoodLabel.text = value.ToString ("N0") + "[FFFFFF]/" + max;
		}
	}

	/// <summary>
	/// Fades the coin tooltip in over 0.25 seconds, marks it for HideToolTip, and fills storage,
	/// producer, protected and hourly-rate amounts. The food and material handlers below follow the
	/// same pattern.
	/// </summary>
	public void OnCoinHUDClicked() {
		ServiceLocator.SoundManager.ButtonClick();  
		TweenUtil.FadeIn(CoinToolTipGO, 0.25f, 0f, null);
		CoinTipVisible = true;
		CoinTooltipValue.text = JB.LocWithParams ("hud_tool_tip_gold_storage", Hash.Create("amount", GameState.Player.GetResourceValue("e_resource_coin").ToString("N0")));
		CoinTooltipHarvesterValue.text = JB.LocWithParams ("hud_tool_tip_gold_mine", Hash.Create("amount", GameState.Player.GetResourceValueInProducers("e_resource_coin").ToString("N0")));
		CoinTooltipProtectedValue.text = JB.LocWithParams ("hud_tool_tip_gold_protected", Hash.Create("amount", GameState.Player.GetTotalResourcesProtected("e_resource_coin").ToString("N0")));
		CoinTooltipRateValue.text = JB.LocWithParams ("hud_tool_tip_gold_rate", Hash.Create("amount", GameState.Player.GetTotalResourceProductionRatePerHour("e_resource_coin").ToString("N0")));
	}

	public void OnFoodHUDClicked() {
		ServiceLocator.SoundManager.ButtonClick();  
		TweenUtil.FadeIn(FoodToolTipGO, 0.25f, 0f, null);
		FoodTipVisible = true;
		FoodToolTipValue.text = JB.LocWithParams ("hud_tool_tip_food_total", Hash.Create("amount", GameState.Player.GetResourceValue("e_resource_food").ToString("N0")));
		FoodTooltipHarvesterValue.text = JB.LocWithParams ("hud_tool_tip_food_farm", Hash.Create("amount", GameState.Player.GetResourceValueInProducers("e_resource_food").ToString("N0")));
		FoodToolRipRateValue.text = JB.LocWithParams ("hud_tool_tip_food_rate", Hash.Create("amount", GameState.Player.GetTotalResourceProductionRatePerHour("e_resource_food").ToString("N0")));
	}

	public void OnArchonHUDClicked() {
		ServiceLocator.SoundManager.ButtonClick();
		TweenUtil.FadeIn(ArchonToolTipGO, 0.25f, 0f, null);
		ArchonTipVisible = true;
		ArchonTooltipValue.text = JB.LocWithParams ("hud_tool_tip_archon_storage", Hash.Create("amount", GameState.Player.GetResourceValue("e_resource_upgradematerials").ToString("N0")));
		ArchonTooltipHarvesterValue.text = JB.LocWithParams ("hud_tool_tip_archon_well", Hash.Create("amount", GameState.Player.GetResourceValueInProducers("e_resource_upgradematerials").ToString("N0")));
		ArchonTooltipProtectedValue.text = JB.LocWithParams ("hud_tool_tip_archon_protected", Hash.Create("amount", GameState.Player.GetTotalResourcesProtected("e_resource_upgradematerials").ToString("N0")));
		ArchonTooltipRateValue.text = JB.LocWithParams ("hud_tool_tip_archon_rate", Hash.Create("amount", GameState.Player.GetTotalResourceProductionRatePerHour("e_resource_upgradematerials").ToString("N0")));
	}

	public void OnShieldClicked() {
		ServiceLocator.SoundManager.ButtonClick();
		TweenUtil.FadeIn(ShieldToolTipGO, 0.25f, 0f, null);
		ShieldTipVisible = true;

		// hasShield reflects the most recent UpdateTickers run, so the text matches the timer
		// label rather than a fresh check of the shield.
		if (hasShield) {
			ShieldToolTipTitleLabel.text = JB.Loc ("hud_tool_tip_shield_title");
			ShieldToolTipDetailsLabel.text = JB.Loc ("hud_tool_tip_shield_desc");
		} else {
			ShieldToolTipTitleLabel.text = JB.Loc ("hud_tool_tip_shield_inactive_title");
			ShieldToolTipDetailsLabel.text = JB.Loc ("hud_tool_tip_shield_inactive_desc");
		}
	}

	public void OnEventsClicked() {
		EventLeaderboardPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<EventLeaderboardPopup> ("EventsPopup", showMask:true);
		// Passes the event chosen by GetCurrentEvent; this is null when no event is active.
		popup.Init(currentEventETID);
	}

	public void OnOpenInbox() {
		InboxPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<InboxPopup>("InboxPopup", showMask:true);
		popup.Setup();
	}

	public void OnPopulationClicked() {
		ServiceLocator.SoundManager.ButtonClick();  
		TweenUtil.FadeIn(PopulationToolTipGO, 0.25f, 0f, null);
		PopulationTipVisible = true;
		PopulationToolTipTotal.text = JB.LocWithParams ("hud_tool_tip_population_total", Hash.Create("amount", (GameState.Player.Heroes.Count.ToString("N0")) +  "/" + GameState.Player.GetCounterValue("PopulationMax").ToString("N0")));
		PopulationToolTipOccupied.text = JB.LocWithParams ("hud_tool_tip_population_occupied", Hash.Create("amount", (ServiceLocator.HeroManager.GetTotalOccupiedHeroes().ToString("N0"))));
		PopulationToolTipStrength.text = JB.LocWithParams ("hud_tool_tip_population_strength", Hash.Create("amount", (ServiceLocator.HeroManager.GetTotalHeroesOfType("Strength").ToString("N0"))));
		PopulationToolTipAgility.text = JB.LocWithParams ("hud_tool_tip_population_agility", Hash.Create("amount", (ServiceLocator.HeroManager.GetTotalHeroesOfType("Agility").ToString("N0"))));
		PopulationToolTipIntellect.text = JB.LocWithParams ("hud_tool_tip_population_intellect", Hash.Create("amount", (ServiceLocator.HeroManager.GetTotalHeroesOfType("Intellect").ToString("N0"))));
	}

	public void OnBuildersClicked() {
		ServiceLocator.SoundManager.ButtonClick();  
		TweenUtil.FadeIn(BuildersToolTipGO, 0.25f, 0f, null);
		BuildersTipVisible = true;
		// Free, busy and total use the same arithmetic as the builders label in SyncHUD, so the
		// tooltip agrees with it.
		int remainingBuilders = GameState.Map.CurrentlyUpgradingCount;
		int totalBuilders = (int)GameState.Player.GetResourceValue ("e_resource_builders");
		BuildersToolTipFree.text = JB.LocWithParams ("hud_tool_tip_builders_free", Hash.Create("amount", (totalBuilders - remainingBuilders).ToString("N0")));
		BuildersToolTipBusy.text = JB.LocWithParams ("hud_tool_tip_builders_busy", Hash.Create("amount", (remainingBuilders.ToString("N0"))));
		BuildersToolTipTotal.text = JB.LocWithParams ("hud_tool_tip_builders_total", Hash.Create("amount", (totalBuilders.ToString("N0"))));
	}

	public void OnInfluenceClicked() {
		ServiceLocator.SoundManager.ButtonClick();
		TweenUtil.FadeIn(InfluenceToolTipGO, 0.25f, 0f, null);
		InfluenceTipVisible = true;

		// XP still needed is the next level's threshold minus current XP. For example, if 1500 XP
		// gives level 4 and level 5 needs 2000, the tooltip shows 500.
		int currentXp = (int)GameState.Player.GetResourceValue("e_resource_accountxp");
		int currentInfluence = ServiceLocator.GrowthCurveManager.GetCurrentAccountLevel(currentXp);
		int nextInfluenceXp = ServiceLocator.GrowthCurveManager.GetXpRequiredForAccountLevel(currentInfluence + 1);
		int xpNeeded = nextInfluenceXp - currentXp;

		InfluenceToolTipXPNeeded.text = JB.LocWithParams ("hud_tool_tip_influence_xp_needed", Hash.Create("amount", xpNeeded.ToString("N0")));
	}

	/// <summary>
	/// Clicking the full-screen interceptor dismisses whatever tooltip is open.
	/// </summary>
	public void OnIntercepterClicked() {
		ServiceLocator.SoundManager.ButtonClick(); 
		HideToolTip();
	}

	public void HideToolTip() {
		// Returns early while the HUD object is inactive, leaving the visibility flags as they
		// are.
		if (!this.gameObject.activeSelf) {
			return;
		}
		if (CoinTipVisible) {
			CoinTipVisible = false;
			TweenUtil.FadeOut(CoinToolTipGO, 0.25f, 0f, null);
		}

		if(FoodTipVisible){
			FoodTipVisible = false;
			TweenUtil.FadeOut(FoodToolTipGO, 0.25f, 0f, null);
		}
		if(ArchonTipVisible){
			ArchonTipVisible = false;
			TweenUtil.FadeOut(ArchonToolTipGO, 0.25f, 0f, null);
		}
		if(ShieldTipVisible){
			ShieldTipVisible = false;
			TweenUtil.FadeOut(ShieldToolTipGO, 0.25f, 0f, null);
		}
		if(PopulationTipVisible){
			PopulationTipVisible = false;
			TweenUtil.FadeOut(PopulationToolTipGO, 0.25f, 0f, null);
		}
		if(BuildersTipVisible){
			BuildersTipVisible = false;
			TweenUtil.FadeOut(BuildersToolTipGO, 0.25f, 0f, null);
		}
		if(InfluenceTipVisible){
			InfluenceTipVisible = false;
			TweenUtil.FadeOut(InfluenceToolTipGO, 0.25f, 0f, null);
		}
	}

	protected void UpdateRegenShopItemsAvailable()
	{
		// The free-items badge is optional. Without a label the badge is left untouched; otherwise
		// it shows only for a positive count.
		if (FreeItemsAvailableLabel != null)
		{
			int total = ServiceLocator.ShopManager.TotalRegenItemsCount();
			if(total > 0){
				FreeItemsAvailableLabel.text = total.ToString("N0");
				FreeItemsAvailableGO.SetActive(true);
			}else{
				FreeItemsAvailableGO.SetActive(false);
			}
		}
	}
	protected void UpdateBuildingsAvailable()
	{
		// A positive count tints the building tab dark blue (0, 44, 96 out of 255) and turns on
		// the glow; otherwise the tab is black.
		int total = ServiceLocator.ShopManager.TotalBuildingsAvailableForPlacement();
		if(total > 0){
			BuildingAvailableLabel.text = total.ToString("N0");
			BuildingAvailableGO.SetActive(true);
			BuildingTab.color = new Color(0.0f,44.0f/255.0f,96.0f/255.0f,1.0f);
			BuildingGlow.SetActive(true);
		}else{
			BuildingAvailableGO.SetActive(false);
			BuildingTab.color = new Color(0.0f,0.0f,0.0f,1.0f);
			BuildingGlow.SetActive(false);
		}
		// The button's default color is copied from the sprite and applied at once. Otherwise the
		// UIButton would restore its old color on its next state change.
		BuildingTab.gameObject.GetComponent<UIButton>().defaultColor = BuildingTab.color;
		BuildingTab.gameObject.GetComponent<UIButton>().UpdateColor(true);
	}


	public void Update()
	{
		// Throttles ticker refreshes to about once per second of client time, and skips them
		// entirely while paused.
		if (ServiceLocator.time.clientAbsoluteTimeInSeconds > this.nextUpdateQuestTime && !isPaused)
		{
			this.nextUpdateQuestTime = ServiceLocator.time.clientAbsoluteTimeInSeconds + 1;
			this.UpdateTickers();
		}

	}

	public void UpdateResources(bool immediate)
	{
		// The immediate path aligns the stored values with the targets and renders the labels and
		// bars directly, with no tweens.
		if (immediate) 
		{
			this.CurrentCoinValue = this.ActualCoinValue;
			this.CurrentMatsValue = this.ActualMatsValue;
			this.CurrentFoodValue = this.ActualFoodValue;
			this.CurrentPremiumValue = this.ActualPremiumValue;
			this.UpdateCoinValue((float)this.ActualCoinValue);
			this.UpdateMaterialsValue((float)ActualMatsValue);
			this.UpdateFoodValue((float)ActualFoodValue);
			this.UpdatePremiumValue ((float)ActualPremiumValue);
		} 
		else 
		{
			// The animated path is deferred to a coroutine. StartCoroutine needs the HUD's
			// GameObject to be active in the hierarchy.
			StartCoroutine (LateUpdateResources ());
		}
	}

	protected IEnumerator LateUpdateResources()
	{
		// Wait one frame to process the animations
		yield return new WaitForEndOfFrame ();

		// For an increase, the icon's scale tween plays first and its finish callback starts the
		// count tween. A decrease starts the count tween at once. CurrentCoinValue is updated only
		// when the count tween starts, so another sync during the icon pulse sees the same gap and
		// restarts the pulse.
		if (this.CurrentCoinValue != this.ActualCoinValue) {
			if (this.CurrentCoinValue < this.ActualCoinValue) {
				this.CoinIcon.GetComponent<TweenScale> ().SetOnFinished (new EventDelegate.Callback (StartCoinSync));
				this.CoinIcon.GetComponent<TweenScale> ().ResetToBeginning ();
				this.CoinIcon.GetComponent<TweenScale> ().PlayForward ();
			} else {
				StartCoinSync ();
			}
		}

		if (this.CurrentMatsValue != this.ActualMatsValue) {
			if (this.CurrentMatsValue < this.ActualMatsValue) {
				this.MaterialIcon.GetComponent<TweenScale> ().SetOnFinished (new EventDelegate.Callback (StartMatsSync));
				this.MaterialIcon.GetComponent<TweenScale> ().ResetToBeginning ();
				this.MaterialIcon.GetComponent<TweenScale> ().PlayForward ();
			} else {
				StartMatsSync ();
			}
		}

		if (this.CurrentFoodValue != this.ActualFoodValue) {
			if (this.CurrentFoodValue < this.ActualFoodValue) {
				this.FoodIcon.GetComponent<TweenScale> ().SetOnFinished (new EventDelegate.Callback (StartFoodSync));
				this.FoodIcon.GetComponent<TweenScale> ().ResetToBeginning ();
				this.FoodIcon.GetComponent<TweenScale> ().PlayForward ();
			} else {
				StartFoodSync ();
			}
		}

		// Premium has no icon pulse and always starts its count tween directly.
		if (this.CurrentPremiumValue != this.ActualPremiumValue) {
			StartPremiumSync ();
		}

	}

	protected void StartCoinSync() 
	{
		// Capacity is read fresh, so the tween length reflects the current storage cap.
		this.StartResourceTween (this.CoinRootGO, CurrentCoinValue, ActualCoinValue, GameState.Player.GetResourceValue("e_resource_coin_capacity"), "UpdateCoinValue");
		this.CurrentCoinValue = this.ActualCoinValue;
	}

	protected void StartMatsSync()
	{
		this.StartResourceTween (this.MaterialRootGO, this.CurrentMatsValue, this.ActualMatsValue, GameState.Player.GetResourceValue("e_resource_upgradematerials_capacity"), "UpdateMaterialsValue");
		this.CurrentMatsValue = this.ActualMatsValue;
	}

	protected void StartFoodSync()
	{
		this.StartResourceTween (this.FoodRootGO, this.CurrentFoodValue, this.ActualFoodValue, GameState.Player.GetResourceValue("e_resource_food_capacity"), "UpdateFoodValue");
		this.CurrentFoodValue = this.ActualFoodValue;
	}

	protected void StartPremiumSync()
	{
		// With double.MaxValue as the cap, the fraction difference is effectively zero, so premium
		// tweens always last the 0.3-second minimum.
		this.StartResourceTween (this.PremiumRoot, this.CurrentPremiumValue, this.ActualPremiumValue, double.MaxValue, "UpdatePremiumValue");
		this.CurrentPremiumValue = this.ActualPremiumValue;
	}

	/// <summary>
	/// Tween length is the change as a fraction of capacity, with a floor of 0.3 seconds. From 200
	/// to 900 with a cap of 1000 gives 0.7 seconds; from 200 to 250 gives 0.05, raised to 0.3. A
	/// cap of zero gives an infinite or NaN fraction.
	/// </summary>
	protected void StartResourceTween(GameObject target, double startValue, double endValue, double maxValue, string onUpdate)
	{
		float diff = Mathf.Abs((float)(startValue / maxValue) - (float)(endValue / maxValue));

		// Stops any tween still running on this root, so a new sync starts a fresh tween instead
		// of layering a second one on it.
		iTween.Stop (target);
		// iTween invokes onUpdate by name on this GameObject each frame with the interpolated
		// value. Renaming the Update*Value methods breaks these tweens without any compile error.
		iTween.ValueTo(target, iTween.Hash("from",startValue,"to",endValue, "time", Mathf.Max(0.3f,diff), "onupdate", onUpdate, "onupdatetarget", this.gameObject));
	}

	protected void UpdateCoinValue(float value)
	{
		CoinLabel.text = value.ToString("N0");
		// Bar fill is value divided by capacity. For example, 450 coins with a cap of 900 fills
		// half the bar. SyncDisplayValue applies the new fill to the display without waiting.
		CoinBar.value = (float)(value/GameState.Player.GetResourceValue("e_resource_coin_capacity"));
		CoinBar.SyncDisplayValue();
	}

	protected void UpdateMaterialsValue(float value)
	{
		MaterialLabel.text = value.ToString("N0");
		MaterialBar.value = (float)(value/GameState.Player.GetResourceValue("e_resource_upgradematerials_capacity"));
		MaterialBar.SyncDisplayValue();
	}

	protected void UpdateFoodValue(float value)
	{
		UpdateFoodLabel(value);
		FoodBar.value = (float)(value/GameState.Player.GetResourceValue("e_resource_food_capacity"));
		FoodBar.SyncDisplayValue();
	}

	protected void UpdatePremiumValue(float value)
	{
		// Premium has only a label; there is no bar to fill.
		PremiumLabel.text = value.ToString("N0");
	}

	public void OnDeveloperSettingsClicked()
	{
		// DeveloperPopup.Instance is set right after opening, which stops a second developer popup
		// from opening while the first is still assigned.
		if (DeveloperPopup.Instance == null)
		{
			DeveloperPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<DeveloperPopup>("DeveloperPopup");
			DeveloperPopup.Instance = popup;
			popup.Setup(this);
		}
	}

	public void OnPVPTestingClicked()
	{
	}

	protected void InternalUpdate(bool immediate)
	{
		this.UpdateServerTime ();

		// Account level comes from total account XP through the growth curve; max level shows a
		// localized label and a full bar.
		double currentAccountXp = GameState.Player.GetResourceValue("e_resource_accountxp");
		int currentAccountLevel = ServiceLocator.GrowthCurveManager.GetCurrentAccountLevel((int)currentAccountXp);

		if (GameState.Player.IsAtMaxLevel)
		{
			this.AccountLevel.text = JB.Loc("max_label_short");
			this.AccountXPBar.value = 1;
		}
		else
		{
			this.AccountLevel.text = currentAccountLevel.ToString("N0");
			int previousAccountLevelXp = ServiceLocator.GrowthCurveManager.GetXpRequiredForAccountLevel(currentAccountLevel);
			// Bar fill is progress within the current level. For example, with thresholds of 1000
			// for this level and 2000 for the next, 1500 XP fills half the bar.
			this.AccountXPBar.value = ((float)currentAccountXp - (float)previousAccountLevelXp) / ((float)ServiceLocator.GrowthCurveManager.GetXpRequiredForAccountLevel(currentAccountLevel + 1) - (float)previousAccountLevelXp);
		}

		// The XP bar is snapped only on immediate syncs; otherwise it is left to move to the new
		// value on its own.
		if (immediate)
			this.AccountXPBar.SyncDisplayValue ();

		// Only the targets are stored here; UpdateResources moves the displays toward them.
		// Capacity labels are set directly each time.
		this.ActualCoinValue = GameState.Player.GetResourceValue("e_resource_coin");
		this.CoinCapLabel.text = JB.LocWithParams("max_label", Hash.Create("amount", GameState.Player.GetResourceValue("e_resource_coin_capacity").ToString("N0")));

		this.ActualMatsValue = GameState.Player.GetResourceValue("e_resource_upgradematerials");
		this.MaterialCapLabel.text = JB.LocWithParams("max_label", Hash.Create("amount", GameState.Player.GetResourceValue("e_resource_upgradematerials_capacity").ToString("N0")));

		this.ActualFoodValue = GameState.Player.GetResourceValue("e_resource_food");
		this.FoodCapLabel.text = JB.LocWithParams("max_label", Hash.Create("amount", GameState.Player.GetResourceValue("e_resource_food_capacity").ToString("N0")));

		this.ActualPremiumValue = GameState.Player.GetResourceValue("e_resource_premium");

		if(GameState.Player.HasEquippableGear())
		{
			this.GearNotifIcon.SetActive(true);
		}
		else
		{
			this.GearNotifIcon.SetActive(false);
		}
	}

	public bool IsPvpAvailable
	{
		get { return GameState.Player.HasRegisteredForPVP; }
	}

	protected void GetCurrentEvent()
	{
		// A new search happens only when there is no stored event or the stored one is no longer
		// active. While it remains active, nothing below runs.
		if (string.IsNullOrEmpty (currentEventETID) || !ServiceLocator.EntityTemplates.IsEntityTemplateActive (currentEventETID)) {
			List<GameObject> events = ServiceLocator.EntityTemplates.Index.GetEntitiesByTag ("event");
			EventButton.SetActive (false);
			currentEventETID = null;
			// Every event-tagged template is checked, and the last active one in the list wins if
			// several are active.
			foreach (GameObject go in events) {
				if (ServiceLocator.EntityTemplates.IsEntityTemplateActive (go.GetEntityTemplateId ())) {
					currentEventETID = go.GetEntityTemplateId ();
					this.eventOver = false;
				}
			}

			if (!string.IsNullOrEmpty (currentEventETID)) {
				// Display it (or update its info)
				GameObject gmo = ServiceLocator.EntityTemplates.getEntityTemplateByName (currentEventETID, false);
				EventButton.SetActive (true);

				// The icon is rebuilt only when the chosen event differs from the one last
				// rendered, and old icons are cleared before the asynchronous load.
				if (currentEventETID != lastEventRendered) {
					lastEventRendered = currentEventETID;
					AssetComponent asset = gmo.GetComponent<AssetComponent> ();
					EventIconContainer.DestroyAllChildren();

					ServiceLocator.ResourceCache.Create(asset.Icon, EventIconContainer, (go) => 
						{
							if (go != null)
							{
								EventIconContainer.AddChild(go);
								go.GetComponent<UIWidget>().depth = 10;
								go.transform.localPosition = Vector3.zero;
								go.transform.localScale = Vector3.one;
							}
						}); 
				}
			}
		}
	}

	protected void UpdateTickers()
	{
		// Shield
		if (ShieldTimeRemainingLabel != null)
		{
			// SuspendShieldDisplay forces the "none" text even while shield time remains.
			// hasShield follows the same rule, which keeps the shield tooltip consistent with the
			// label.
			if (GameState.Player.ShieldTimeRemaining > 0 && !GameState.SuspendShieldDisplay)
			{
				hasShield = true;
				ShieldTimeRemainingLabel.text = Util.FormatTime(GameState.Player.ShieldTimeRemaining, true);
			}
			else
			{
				hasShield = false;
				ShieldTimeRemainingLabel.text = JB.Loc("none_label");
			}
		}

		// Event time
		if (!string.IsNullOrEmpty (currentEventETID) && !this.eventOver) {
			GameObject gmo = ServiceLocator.EntityTemplates.getEntityTemplateByName (currentEventETID, false);
			EventComponent eventComponent = gmo.GetComponent<EventComponent> ();
			// EventEndTime is compared in seconds, so projected server time is converted from
			// milliseconds. For example, an end of 10,000 at a server time of 9,400,000 ms leaves
			// 600 seconds.
			double timeRemainingInSeconds = eventComponent.EventEndTime - (ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0);

			if (timeRemainingInSeconds > 0) {
				EventTimeLabel.text = Util.FormatTime (timeRemainingInSeconds, true);
			} 
			else 
			{
				// Once the end time passes, the label stays on "event over" and later ticks skip
				// this block until GetCurrentEvent selects another active event.
				eventOver = true;
				EventTimeLabel.text = JB.Loc ("event_over");
			}
		}

		// These refreshes run on every tick, as well as from SyncHUD through this method.
		UpdateLTOTimeLeft ();
		UpdateQuestButtons ();
		UpdateServerTime ();
		this.Submenu.Refresh ();
	}

	protected void UpdateServerTime()
	{
		// The version text shows only in the dev environment. Staging devices add a prefix, and
		// staging, editor or dev builds append the game clock.
		if (GameConstants.ENVIRONMENT == "dev") {
			VersionLabel.text = GameConstants.RELEASE_VERSION + " | " + GameConstants.APP_VERSION;
		} else {
			this.VersionLabel.text = string.Empty;
		}

		if (GameConstants.IS_STAGE_DEVICE)
			this.VersionLabel.text = "STAGING " + this.VersionLabel.text;

		if (GameConstants.IS_STAGE_DEVICE || GameConstants.isEditor || GameEnvironment.ENVIRONMENT == "dev") {
			// gameTime is treated as milliseconds since the Unix epoch in UTC and converted to a
			// DateTime for display.
			System.DateTime time = new System.DateTime (1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
			time = time.AddSeconds (ServiceLocator.time.gameTime / 1000.0);

			VersionLabel.text = this.VersionLabel.text + " " + string.Format ("{0:h:hh:mm:sstt}", time);
		}

		
	}

	protected void UpdateQuestButtons()
	{
		// Priority is complete, then in progress, then not started. The complete state does not
		// touch the available-quest count bubbles.
		if (ServiceLocator.QuestManager.HasQuestComplete())
		{
			this.QuestCompleteButton.gameObject.SetActive(true);
			this.QuestProgressButton.gameObject.SetActive(false);
			this.QuestNotStartedButton.gameObject.SetActive(false);
		}
		else if (ServiceLocator.QuestManager.HasQuestInProgress())
		{
			this.QuestCompleteButton.gameObject.SetActive(false);
			this.QuestProgressButton.gameObject.SetActive(true);
			this.QuestTimeLabel.text = Util.FormatTime(ServiceLocator.QuestManager.GetTimeTilNextComplete(), true);
			this.QuestProgressBar.value = ServiceLocator.QuestManager.GetNextCompletePercentDone();
			this.QuestNotStartedButton.gameObject.SetActive(false);

			// PRIOR TO ADDING THIS, we were always seeing the quests available bubble would disappear if you had a quest in progress, even if we had more to show you
			ShowQuestAvailableCount(ServiceLocator.QuestManager.NumberOfAvailableQuests);

		}
		else
		{
			this.QuestCompleteButton.gameObject.SetActive(false);
			this.QuestProgressButton.gameObject.SetActive(false);
			this.QuestNotStartedButton.gameObject.SetActive(true);

			ShowQuestAvailableCount(ServiceLocator.QuestManager.NumberOfAvailableQuests);
		}
	}

	public void ShowQuestAvailableCount(int count)
	{
		// Both count labels, for the idle button and the in-progress button, are updated and shown
		// together; a count of zero or less hides both.
		if (count > 0)
		{
			this.QuestAvailableCountLabel.text = count.ToString("N0");
			this.QuestAvailableCountInProgressLabel.text = count.ToString("N0");
			this.QuestAvailableLabelGO.SetActive(true);
			this.QuestAvailableInProgressLabelGO.SetActive(true);
		}
		else
		{
			this.QuestAvailableLabelGO.SetActive(false);
			this.QuestAvailableInProgressLabelGO.SetActive(false);
		}
	}

	public void DisableQuestAvailableCount()
	{
		this.QuestAvailableLabelGO.SetActive(false);
		this.QuestAvailableInProgressLabelGO.SetActive(false);
	}

	public void ShowSubmenu()
	{
		// The submenu is shown and hidden by its widget alpha, not by deactivation; SyncHUD
		// controls whether it is active.
		this.Submenu.gameObject.GetComponent<UIWidget>().alpha = 1.0f;
	}

	public void HideSubmenu()
	{
		this.Submenu.gameObject.GetComponent<UIWidget>().alpha = 0.0f;
	}

	public void HideBottomHUD()
	{
		BottomLeftContainer.SetActive(false);
		BottomRightContainer.SetActive(false);
	}

	public bool BottomHUDVisible
	{
		get { return BottomLeftContainer.activeSelf; }
	}

	public void ShowBottomHUD()
	{
		BottomLeftContainer.SetActive(true);
		BottomRightContainer.SetActive(true);
	}

	public void ShowTopHUD()
	{
		TopCenterContainer.SetActive(true);
		TopRightContainer.SetActive(true);
		TopLeftContainer.SetActive(true);
	}

	public void HideTopHUD()
	{
		TopCenterContainer.SetActive(false);
		TopRightContainer.SetActive(false);
		TopLeftContainer.SetActive(false);
	}

	/// <summary>
	/// Acts only when the HUD is visible, unless immediate is passed. Both paths clear isVisible,
	/// hide chat and collapse the containers. Only the non-immediate path also sets the panel alpha
	/// to zero and stops particle effects.
	/// </summary>
	public void HideHud(bool immediate = false)
	{
		if (this.isVisible || immediate)
		{
			this.isVisible = false;
			this.HideChatIfRelevant();
			if (immediate == true)
			{
				this.FinishHide();
			}
			else
			{	
			this.gameObject.GetComponent<UIPanel>().alpha = 0.0f;
			this.DisableFx();
			this.FinishHide();
			}
		}
	}

	protected void FinishHide()
	{
		this.HideBottomHUD();
		this.HideTopHUD();
		this.HideSubmenu();

		if (this.FTUEHud != null)
			this.FTUEHud.SetActive (false);
	}

	public void HideChatIfRelevant()
	{
		ServiceLocator.Chat.HideView();
	}

	public void ShowChatIfRelevant()
	{
		ServiceLocator.Chat.ShowView();
	}

	/// <summary>
	/// Builds a fully synced but transparent HUD. The containers are enabled and values snapped,
	/// then the panel alpha is zeroed, effects are stopped and the HUD is marked hidden, so ShowHud
	/// can reveal it later.
	/// </summary>
	public void PrepHud()
	{
		this.ShowBottomHUD();
		this.ShowTopHUD();
		this.ShowSubmenu();

		this.SyncHUD (true);

		this.gameObject.GetComponent<UIPanel>().alpha = 0.0f;
		this.DisableFx();
		this.isVisible = false;			
	}

	public void DisableFx()
	{
		foreach (var t in ParticleFx)
		{
			t.Stop ();
		}
	}

	public void EnableFx()
	{
		foreach (var t in ParticleFx)
		{
			// Only effects whose own GameObject is active are restarted, so effects that were
			// switched off stay silent.
			if (t.gameObject.activeSelf) {
				t.Play ();
			}
		}
	}

	public void ShowHud()
	{
		// The HUD is shown only if it is currently hidden and not blocked. isVisible is set before
		// SyncHUD, so the submenu check in SyncHUD passes on this sync.
		if (!this.isVisible && !this.BlockShow)
		{
			this.ShowChatIfRelevant();

			this.isVisible = true;
			this.ShowBottomHUD();
			this.ShowTopHUD();
			this.ShowSubmenu();

			this.SyncHUD (true);
			this.gameObject.GetComponent<UIPanel>().alpha = 1.0f;
			this.EnableFx();
		}
	}

	/// <summary>
	/// Only the BoxCollider is toggled, so the button still looks the same but ignores touches.
	/// </summary>
	protected void toggleButtonEnabled(UIButton button, bool enabled)
	{
		UnityEngine.BoxCollider bc = button.gameObject.GetComponent<UnityEngine.BoxCollider> ();
		bc.enabled = enabled;
	}

	public void DisableHudInteraction()
	{
		toggleButtonEnabled (this.BuildButton, false);
		toggleButtonEnabled (this.ShopButton, false);
		toggleButtonEnabled (this.PvpButton, false);
		toggleButtonEnabled (this.HeroesButton, false);

		toggleButtonEnabled (this.PremiumButton, false);
		toggleButtonEnabled (this.QuestButton, false);
	}

	public void EnableHUDInteraction()
	{
		toggleButtonEnabled (this.BuildButton, true);
		toggleButtonEnabled (this.ShopButton, true);
		toggleButtonEnabled (this.PvpButton, true);
		toggleButtonEnabled (this.HeroesButton, true);

		toggleButtonEnabled (this.PremiumButton, true);
		toggleButtonEnabled (this.QuestButton, true);
	}

	public void AddPremiumCurrency()
	{
		// Grants 2 of "e_resource_accountxp" and then runs a non-immediate sync, so the change
		// animates if the HUD is visible.
		GameState.Player.GrantResource("e_resource_accountxp", 2);
		SyncHUD(false);
	}

	public void DisablePremiumButton()
	{
		// Turns off both the collider and the UIButton component, so the button neither receives
		// touches nor changes its visual state.
		this.PremiumButton.GetComponent<BoxCollider> ().enabled = false;
		this.PremiumButton.GetComponent<UIButton> ().enabled = false;
	}

	public void EnablePremiumButton()
	{
		this.PremiumButton.GetComponent<BoxCollider> ().enabled = true;
		this.PremiumButton.GetComponent<UIButton> ().enabled = true;
	}

	public void OnOpenBuild()
	{
		ServiceLocator.Stats.Count ("ui", "touch", "hud_build");
		BuildPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<BuildPopup>("BuildPopup");
		popup.Setup(this);
	}

	public void OnOpenIap()
	{
		this.OnOpenShop("Gems");
	}

	public void OnOpenShopResources()
	{
		this.OnOpenShop ("Resources");
	}

	public void OnOpenShop(string categoryId = null)
	{
		// Without a category, the shop opens on "Treasure". OnOpenIap and OnOpenShopResources pass
		// "Gems" and "Resources".
		if (categoryId == null) {
			categoryId = "Treasure";
		}

		ServiceLocator.Stats.Count ("ui", "touch", "hud_iap");
		// The premium button is disabled before the shop popup opens.
		this.DisablePremiumButton ();
		ShopPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<ShopPopup>("ShopPopup", showMask:true);
		popup.Setup (this, string.Empty, categoryId, "HUD", "HUD");
	}

	public void OnOpenQuests()
	{
		ServiceLocator.Stats.Count ("ui", "touch", "hud_quests");
		// When no quests are available, a plain popup with fixed English text opens instead of the
		// quest details.
		if (ServiceLocator.QuestManager.GetAvailableQuests ().Count == 0) {
			var popup = ServiceLocator.UIManager.OpenPopupImmediate<OneButtonPopup> ("DefaultPopup");
			popup.Setup ("No Quests", "There are no quests available", "OK", null, null, false);
		} else {
			QuestDetailsPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<QuestDetailsPopup>("QuestDetailsNew", showMask:true);
			popup.Init ();
		}
	}

	public void OnOpenHeroManagement()
	{
		ServiceLocator.Stats.Count ("ui", "touch", "hud_my_heroes");
		YourHeroesPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<YourHeroesPopup>("YourHeroesPopup", showMask:true);
		popup.Init();
	}

	public void ClearShieldAndPVP()
	{
		//clear shield and move the user to battle lobby when pvp training is turned off
		GameState.SuspendShieldDisplay = true;
		// Because SuspendShieldDisplay only changes what is displayed, OnOpenPvp still opens the
		// shield warning if shield time remains.
		OnOpenPvp (); 
	}
	public void OnOpenPvp()
	{
		ServiceLocator.Stats.Count ("ui", "touch", "hud_battle");
		ServiceLocator.Stats.Count ("pvp", "battle_press");
		// Unregistered players get a flyup, shielded players get the shield warning, and everyone
		// else gets the army-selection popup queued rather than opened at once.
		if (!IsPvpAvailable)
		{
			ServiceLocator.UIManager.ShowFlyupText(JB.Loc("unlock_pvp_flyup"));
		}
		else if (GameState.Player.ShieldTimeRemaining > 0)
		{
			// Shielded: the warning's attack button opens the army selection.
			ServiceLocator.UIManager.OpenPopupImmediate<ShieldActivePopup>("ShieldActivePopup", true).Setup();
		}
		else
		{
			AttackPopup popup = ServiceLocator.UIManager.QueuePopup<AttackPopup>("PVPChooseArmyPopupNew", true, true, -1);
			popup.Setup();
		}
	}

	public void OnOpenLeaderboard()
	{
		ServiceLocator.Stats.Count ("ui", "touch", "hud_leaderboard");
		PvpLeaderboardPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<PvpLeaderboardPopup>("PVPLeaderboardPopup", showMask:true);
		popup.Setup();
	}

	public void ShowHUDTip(string lockey)
	{
		this.HintTooltip.gameObject.SetActive (true);
		// The localized text is passed through ApplyMacros before it is shown.
		this.HintTooltip.Text.text = JB.Loc (lockey).ApplyMacros ();
	}

	public void HideHUDTip()
	{
		this.HintTooltip.gameObject.SetActive (false);
	}

	public void OnOpenSubmenu()
	{
		BaseScene scene = ServiceLocator.SceneManager.GetActiveScene ();
		// Switches between the two map scenes; from any other scene no switch is requested, but
		// the submenu is still refreshed.
		if (scene is PvpMapScene) {
			ServiceLocator.SceneManager.ShowScene ("MapScene", true, true, null);
		} else if (scene is MapScene) {
			ServiceLocator.SceneManager.ShowScene ("PvpMapScene", true, true, null);
		}
		this.Submenu.Refresh ();
	}

	public void OnAllianceClicked()
	{
		GuildManagementPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<GuildManagementPopup>("GuildPopup", showMask:true);
		popup.Setup ();
	}

	public void OnPushNotifPermTest()
	{
	}

	public void PopulateAllianceSigil()
	{
	}

	public void OnFeedbackClick()
	{
		ServiceLocator.Stats.Count ("ui", "touch", "hud_feedback");
		GameState.Player.SendSupportEmail();
		// Records a raffle entry with a weight of 2 after the support email is sent.
		ServiceLocator.Raffle.RecordRaffleTicket ("Gave feedback in game!", 2);
	}

	public void OnTestClick()
	{
		// The test flag is set before combat starts with the fixed test encounter id.
		ServiceLocator.CombatManager.IsTest = true;
		ServiceLocator.PvpManager.StartCombat("e_combat_test_01",null, null, 0, false);
	}

	/// <summary>
	/// Parents a loaded icon under the event container and resets its depth, position and scale,
	/// the same steps as the callback in GetCurrentEvent. A null object is ignored.
	/// </summary>
	private void sh(GameObject go)
	{
		if (go != null)
		{
			EventIconContainer.AddChild(go);
			go.GetComponent<UIWidget>().depth = 10;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
		}
	}
}
