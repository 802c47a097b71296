/*
 * Lets the player choose which heroes defend. It copies the player's saved defense leader and
 * troop id lists into working lists. Each list is drawn as a row of hero chiclets, padded with
 * empty slots up to the capacities read from the controller's DefensiveComponent. Clicks on a
 * filled chiclet, or on a hero selector item, add or remove ids and then rebuild that row and the
 * labels; State decides whether a new pick fills a leader slot or a troop slot. Power and HP
 * totals add every map fixture to the chosen heroes, and the working lists reach GameState and
 * PvpManager only when Close runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This popup is used for configuring who is defending a particular fixture in the GameState.
/// </summary>
public class ConfigureDefensePopup : PopupBehavior, IHeroSelectInterface 
{
	/// <summary>
	/// State codes returned by State; its order of checks makes leader slots fill before troop
	/// slots.
	/// </summary>
	protected const int STATE_NEED_GENERALS = 0;
	protected const int STATE_NEED_TROOPS = 1;
	protected const int ALL_FULL = 2;
	
	/// <summary>
	/// One background per leader slot, matched to slots by index; entries are created on the first
	/// refreshLeaders while Initialized is false and reused by every later rebuild.
	/// </summary>
	public List<GameObject> LeaderBackgrounds = new List<GameObject>();
	
	//Main labels
	public UILabel TitleLabel;
	public UILabel ArmyCapacityLabel;		
	public UILabel WeaponCapacityLabel;		
	public UILabel LeaderCapacityLabel;
	public UILabel ArmyPowerLabel;
	public UILabel ArmyHPLabel;
	
	public UIButton SelectOpponentButton;
	public UIButton SubButton;
	public UISprite SwordIcon;
	public UILabel SelectOpponentButtonLabel;
    public UILabel WeaponLabel;

	public UIGrid ScrollPanel;	
	public UIPanel ScrollContainer;

	public UIGrid LeaderScrollPanel;	
	public UIPanel LeaderScrollContainer;
	public UIGrid TroopScrollPanel;	
	public UIPanel TroopScrollContainer;
	
	public UILabel AutoStaffCTA;
	
	public UILabel WarningLabel;
	public UILabel CTAWhiteLabel;
	public UILabel CTABlueLabel;
	
	/// <summary>
	/// Hero id kept between RushHeroQuest or RushHeroRecruit and the confirm callback that
	/// RushPopup or the out-of-resource UI invokes by method name.
	/// </summary>
	protected string RushHeroId;
	
	/// <summary>
	/// Sized heroCapacity + leaderCapacity in Setup, so its length follows the fixture's
	/// capacities.
	/// </summary>
	protected string[] selectedHeroes;//This is stored according to hero_slot, if the [hero_slot] is empty, it is null.	
	
	protected List<GameObject> WeaponChiclets;
	protected List<HeroChiclet> HeroChiclets;//contains all the Hero Chiclets we're using in the UI
	protected List<HeroChiclet> HeroChicletSlots;//contains all the army slots in the main UI for hero chiclets		
	protected List<EntityPersistentData> WarColleges;	
	
	protected int leaderCapacity;
	protected int heroCapacity;
	protected int numHeroesSelected;
	protected int numWeaponsStored;
	protected double weaponPower;
	protected double weaponHP;
	protected int lastPower;
	protected PvpBattleResult opponentId;
	protected string combatId;
	protected CombatComponent combatConfig;
	protected bool startedRequest;
	protected bool AreUnitsFullyStaffed;
	protected bool killMusic;
	protected bool didShift;
	/// <summary>
	/// Working copies of the defense ids; every edit in this popup goes here, and GameState.Player
	/// sees them only in Close.
	/// </summary>
	[System.NonSerialized]public List<string> Leaders;
	[System.NonSerialized]public List<string> Troops;
	[System.NonSerialized]public List<HeroChiclet> LeaderChiclets = new List<HeroChiclet>();
	[System.NonSerialized]public List<HeroChiclet> TroopChiclets = new List<HeroChiclet>();
	[System.NonSerialized]public List<HeroChiclet> CritterChiclets = new List<HeroChiclet>();//Unused
	protected string RelatedQuestEntityTemplateId;
	public QuestHeroSelectPopup HeroSelector;
	/// <summary>
	/// Filled by CalcDefensePower and added on top of the hero totals in every refreshLabels.
	/// </summary>
	protected int TotalDefensePower = 0;
	protected int TotalDefenseHP = 0;
	public UILabel CostLabel;
	public UISprite CostIcon;
	public UILabel FoodCostLabel;
	public UISprite FoodCostIcon;
	/// <summary>
	/// Holds whether the bottom HUD was visible before Setup hid it, so Close shows it again only
	/// in that case.
	/// </summary>
	protected bool ShouldShowBottomHUD = true;
	/// <summary>
	/// Template ids of leaders that onLeaderClicked will not unassign; when null or empty, no
	/// leader is protected.
	/// </summary>
	protected List<string> requiredLeaders;

	/// <summary>
	/// Copies the saved lists element by element, so edits made here leave GameState untouched
	/// until Close. The capacities must be read before the refresh calls, because refreshLeaders
	/// and refreshTroops pad their rows to them and refreshLabels compares the list counts against
	/// them.
	/// </summary>
	public void Setup(InteractionController controller) 
	{		
		Leaders = new List<string>();
		foreach (string id in GameState.Player.DefenseLeaders) {
			Leaders.Add(id);
		}
		Troops = new List<string>();
        foreach (string id in GameState.Player.DefenseTroops) {
            Troops.Add(id);
        }
		
		CalcDefensePower();
		
		// The scroll container starts fully transparent; OnOpen fades it in.
		ScrollContainer.gameObject.GetComponent<UIRect>().alpha = 0;
		TitleLabel.text = JB.Loc("defense_popup_title");	
		WarningLabel.text = JB.Loc("defense_empty_slots_warning");
		RefocusOnBuilding = false;
		
		// Example: DefenderCount 5 and LeaderCount 2 give a selectedHeroes array of length 7.
		heroCapacity = controller.EntityTemplate.GetComponent<DefensiveComponent>().DefenderCount;
		leaderCapacity = controller.EntityTemplate.GetComponent<DefensiveComponent>().LeaderCount;
		
		selectedHeroes = new string[heroCapacity + leaderCapacity];
		
		refreshLabels();
		refreshLeaders();		
		refreshTroops();
		
		// Records the HUD's visibility first, then hides it; Close uses the record to restore it.
		ShouldShowBottomHUD = ServiceLocator.UIManager.TownHUD.BottomHUDVisible;
		ServiceLocator.UIManager.TownHUD.HideBottomHUD();
		ServiceLocator.UIManager.OnPopupReady(this);
	}
	
	/// <summary>
	/// Adds the base MaxHitPoints of each map fixture whose template has a StatisticsComponent;
	/// fixtures without one add nothing. Power comes straight from GameState.Map. Both totals are
	/// cached for refreshLabels. A display-stat dictionary without a "MaxHitPoints" or "base" key
	/// throws KeyNotFoundException.
	/// </summary>
	public void CalcDefensePower() {
		int tempTotalHP = 0;
		foreach (KeyValuePair<string, EntityPersistentData> pair in GameState.Map.Fixtures) {
			GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(pair.Value.EntityTemplateId);
			if (entityTemplate.GetComponent<StatisticsComponent> () != null){
				Dictionary<string, Dictionary<string, float>> displayStats = entityTemplate.GetComponent<StatisticsComponent> ().GetAllStatsForDisplay(pair.Value.Stats);
				tempTotalHP += (int)displayStats["MaxHitPoints"]["base"];
			}
		}
		TotalDefensePower = GameState.Map.GetTotalDefensePower();
		TotalDefenseHP = tempTotalHP;
	}
	
	/// <summary>
	/// Hands this popup to HeroSelector as its IHeroSelectInterface, fades in the scroll container,
	/// and sets didShift after half a second. refreshLabels runs after HeroSelector.Setup, so the
	/// selection marks match Leaders and Troops against the items the selector now holds.
	/// </summary>
	public override void OnOpen() 
	{
		HeroSelector.Setup(this, 0, null, true);
		TweenUtil.FadeIn(ScrollContainer.gameObject);
        this.SetTimeout(0.5f, ShiftMusic);

		//temp fix
		refreshLabels();
		base.OnOpen();
	}

    public void ShiftMusic()
    {
        didShift = true;
    }
	
	/// <summary>
	/// Puts the three scroll panels one depth above this popup's own panel, so they draw over it.
	/// </summary>
	public override void PlayOpenAnim()
	{
		ScrollContainer.depth = gameObject.GetComponent<UIPanel>().depth + 1;
		TroopScrollContainer.depth = gameObject.GetComponent<UIPanel>().depth + 1;
		LeaderScrollContainer.depth = gameObject.GetComponent<UIPanel>().depth + 1;	
		
		base.PlayOpenAnim();
	}
	
	/// <summary>
	/// Tints every child sprite of the background at this index, except a child named "Black": one
	/// tint when active, another when not. The index must already exist in LeaderBackgrounds.
	/// </summary>
	public void setLeaderBackground(bool active, int index) {
		
		GameObject background = LeaderBackgrounds[index];
		foreach(Transform child in background.transform) {
			if (child != null && child.gameObject.name != "Black" && child.gameObject.GetComponent<UISprite>() != null) {
				if (active) {
					child.gameObject.GetComponent<UISprite>().color = new Color(0/255f,186/255f,223/255f,1);
				} else {
					child.gameObject.GetComponent<UISprite>().color = new Color(160/255f,19/255f,14/255f,1);
				}
			}
		}
	}
	
	/// <summary>
	/// Loads a LeaderBackground prefab, parents it under the leader scroll container's parent, and
	/// places it at the given world position at unit scale. The caller stores the result in
	/// LeaderBackgrounds.
	/// </summary>
	public GameObject setLeaderBackground(Vector3 pos) {
		GameObject go = ServiceLocator.ResourceCache.FetchPrefabFromDisk("LeaderBackground");
		
		LeaderScrollContainer.gameObject.transform.parent.gameObject.AddChild(go);
		
		go.transform.position = pos;
		go.transform.localScale = Vector3.one;
		
		return go;
	}

	/// <summary>
	/// Destroys and rebuilds the leader row: one clickable chiclet per id in Leaders, then empty
	/// placeholders up to leaderCapacity. The counter i runs on through both loops, so background
	/// indexes follow slot positions. Example: capacity 3 with one leader tints slot 0 by that
	/// hero's availability, and slots 1 and 2 get the active tint.
	/// </summary>
	public void refreshLeaders() {
		LeaderChiclets = new List<HeroChiclet>();
		
		foreach (Transform child in LeaderScrollPanel.GetChildList()) {
            LeaderScrollPanel.RemoveChild(child);
			// DestroyImmediate removes the old children at once, before Reposition runs later in
			// this same call.
			Object.DestroyImmediate(child.gameObject);
		}
		int i = 0;
        foreach (string heroId in Leaders)
        {
			GameObject heroChicletGo = ServiceLocator.ResourceCache.FetchPrefabFromDisk("HeroChiclet");
            HeroChiclet chiclet = heroChicletGo.GetComponent<HeroChiclet>();
			chiclet.LabelMode = HeroLabelMode.LevelAndBanner;
            chiclet.Init(GameState.Player.Heroes[heroId], true, true);			
			LeaderChiclets.Add(chiclet);
            heroChicletGo.GetComponent<UIDragScrollView>().enabled = true;
            heroChicletGo.GetComponent<UIButton>().enabled = true;
            heroChicletGo.GetComponent<BoxCollider>().enabled = true;
			heroChicletGo.GetComponent<UIDragScrollView>().scrollView = LeaderScrollPanel.transform.parent.gameObject.GetComponent<UIScrollView>();
            // Each filled chiclet gets a delegate bound to its own id, so a click removes only
            // that hero.
            heroChicletGo.GetComponent<UIButton>().onClick.Add(GetLeaderClickedDelegate(heroId));
			heroChicletGo.name = heroId + "_leader";
			LeaderScrollPanel.AddChild(heroChicletGo.transform);
			heroChicletGo.transform.localScale = new Vector3(.75f, .75f, 1f);
			// Backgrounds are made only while the popup is not yet initialized; later rebuilds
			// reuse them by index.
			if (!Initialized) {
				LeaderBackgrounds.Add(setLeaderBackground(heroChicletGo.transform.position));
			}
			setLeaderBackground(GameState.Player.IsHeroAvailable(heroId), i);
			i++;
		}
		
		// If Leaders holds more ids than leaderCapacity, this goes negative and no empty slots are
		// added.
		int leaderslots = leaderCapacity - Leaders.Count;
		
		for (int i2 = 0; i2 < leaderslots;i2++) {
			GameObject heroChicletGo = ServiceLocator.ResourceCache.FetchPrefabFromDisk("HeroChiclet");
            HeroChiclet chiclet = heroChicletGo.GetComponent<HeroChiclet>();
			chiclet.LabelMode = HeroLabelMode.LevelOnly;
			chiclet.EmptySlotGO.SetActive(true);
			LeaderChiclets.Add(chiclet);
			heroChicletGo.GetComponent<UIDragScrollView>().enabled = true;
			heroChicletGo.GetComponent<UIButton>().enabled = true;
			heroChicletGo.GetComponent<BoxCollider>().enabled = true;
			// An empty slot hides its base sprite and border, so only EmptySlotGO shows; no click
			// handler is added here.
			heroChicletGo.GetComponent<UISprite>().enabled = false;
			chiclet.Border.gameObject.SetActive(false);
			heroChicletGo.GetComponent<UIDragScrollView>().scrollView = LeaderScrollPanel.transform.parent.gameObject.GetComponent<UIScrollView>();
			heroChicletGo.name = i2 + "_leader_empty";
			LeaderScrollPanel.AddChild(heroChicletGo.transform);
			heroChicletGo.transform.localScale = new Vector3(.75f, .75f, 1f);
			if (!Initialized) {
				LeaderBackgrounds.Add(setLeaderBackground(heroChicletGo.transform.position));
			}
			// Empty slots always get the active tint.
			setLeaderBackground(true, i);
			i++;
		}
		
		LeaderScrollPanel.Reposition();
	}
	
	/// <summary>
	/// A hero is removed only if it is in Leaders. A leader whose template is in requiredLeaders
	/// stays put: if it is available an error flyup shows; if it is questing or recruiting a rush
	/// is offered; otherwise a not-available flyup shows.
	/// </summary>
	public void onLeaderClicked(string heroId) {
		if (Leaders.Contains (heroId)) {
			var templateId = GameState.Player.Heroes[heroId].EntityTemplateId;
			//Check to fix leader/troop needs.
            if (requiredLeaders != null && requiredLeaders.Count > 0 && requiredLeaders.Contains(templateId)) {
                if (GameState.Player.IsHeroAvailable(heroId)) {
					// leader is available but is not going to let you unassign them
					ServiceLocator.UIManager.ShowFlyupText(JB.Loc("attack_popup_leader_is_required"), FlyupTextBehavior.ERROR, "FlyupText");
                } else if (GameState.Player.IsHeroQuesting(heroId)) {
                    RushHeroQuest(heroId);
                } else if (GameState.Player.IsHeroRecruiting(heroId)) {
                    RushHeroRecruit(heroId);
                } else {
                    ServiceLocator.UIManager.ShowFlyupText(JB.Loc("attack_popup_required_leader_not_available"), FlyupTextBehavior.ERROR, "FlyupText");
                }
				return;
			}
			Leaders.Remove (heroId);
			
			// The rebuild is deferred through a coroutine rather than run inside the click
			// handler.
			StartCoroutine(RefreshLeaders());
		}			
	}

	/// <summary>
	/// Waits until end of frame, then rebuilds the leader row and the labels.
	/// </summary>
	protected IEnumerator RefreshLeaders()
	{
		// Wait for scrollview last frame to fade out
		yield return new WaitForEndOfFrame();
		refreshLeaders();
		refreshLabels();
	}
	
	/// <summary>
	/// Troops have no required-hero check; any listed troop is removed on click.
	/// </summary>
	public void onTroopClicked(string heroId) {
		if (Troops.Contains(heroId)) {
			Troops.Remove(heroId);
			StartCoroutine(RefreshTroops());
		}			
	}

	protected IEnumerator RefreshTroops()
	{
		// Wait for scrollview last frame to fade out
		yield return new WaitForEndOfFrame();
		refreshTroops();
		refreshLabels();
	}
	
	/// <summary>
	/// Each call returns a new delegate that captures its own heroId.
	/// </summary>
	public EventDelegate GetLeaderClickedDelegate(string heroId) 
	{
        return new EventDelegate(() =>
		{
			onLeaderClicked(heroId);
		});	    
	}
	
	public EventDelegate GetTroopClickedDelegate(string heroId) 
	{	   
        return new EventDelegate(() =>
		{
			onTroopClicked(heroId);
		});	    
	}
	
	/// <summary>
	/// Same rebuild as refreshLeaders, padded to heroCapacity instead, with no background objects
	/// and no availability tint.
	/// </summary>
	public void refreshTroops() {
		TroopChiclets = new List<HeroChiclet>();
		foreach (Transform child in TroopScrollPanel.GetChildList()) {
			TroopScrollPanel.RemoveChild(child);
			Object.DestroyImmediate(child.gameObject);
		}
		
	    foreach (string heroId in Troops)
        {
			GameObject heroChicletGo = ServiceLocator.ResourceCache.FetchPrefabFromDisk("HeroChiclet");
            HeroChiclet chiclet = heroChicletGo.GetComponent<HeroChiclet>();
			chiclet.LabelMode = HeroLabelMode.LevelAndBanner;
            chiclet.Init(GameState.Player.Heroes[heroId], true, true);			
			TroopChiclets.Add(chiclet);
			
            heroChicletGo.GetComponent<UIDragScrollView>().enabled = true;
            heroChicletGo.GetComponent<UIButton>().enabled = true;
            heroChicletGo.GetComponent<BoxCollider>().enabled = true;
			heroChicletGo.GetComponent<UIDragScrollView>().scrollView = TroopScrollPanel.transform.parent.gameObject.GetComponent<UIScrollView>();
            heroChicletGo.GetComponent<UIButton>().onClick.Add(GetTroopClickedDelegate(heroId));
			heroChicletGo.name = heroId + "_troop";
			TroopScrollPanel.AddChild(heroChicletGo.transform);
			heroChicletGo.transform.localScale = new Vector3(.75f, .75f, 1f);
		}

		
		// Goes negative, adding no empty slots, when Troops holds more ids than heroCapacity.
		int numEmptySlots = heroCapacity - Troops.Count;
		
		for (int i = 0; i < numEmptySlots;i++) {
			GameObject heroChicletGo = ServiceLocator.ResourceCache.FetchPrefabFromDisk("HeroChiclet");
            HeroChiclet chiclet = heroChicletGo.GetComponent<HeroChiclet>();
			chiclet.LabelMode = HeroLabelMode.LevelOnly;
			chiclet.EmptySlotGO.SetActive(true);
			TroopChiclets.Add(chiclet);
			heroChicletGo.GetComponent<UIDragScrollView>().enabled = true;
			heroChicletGo.GetComponent<UIButton>().enabled = true;
			heroChicletGo.GetComponent<BoxCollider>().enabled = true;
			heroChicletGo.GetComponent<UISprite>().enabled = false;
			chiclet.Border.gameObject.SetActive(false);
			heroChicletGo.GetComponent<UIDragScrollView>().scrollView = TroopScrollPanel.transform.parent.gameObject.GetComponent<UIScrollView>();
			heroChicletGo.name = i + "_troop_empty";
			TroopScrollPanel.AddChild(heroChicletGo.transform);
			heroChicletGo.transform.localScale = new Vector3(.75f, .75f, 1f);
		}
		
		TroopScrollPanel.Reposition();
	}

	/// <summary>
	/// Leaders are checked first, so when both rows are short it reports STATE_NEED_GENERALS.
	/// Example: leaderCapacity 2, heroCapacity 5, 2 leaders and 3 troops give STATE_NEED_TROOPS.
	/// </summary>
	public int State
    {
        get
        {
			if (Leaders.Count < leaderCapacity) {
				return STATE_NEED_GENERALS;
			}
			if (Troops.Count < heroCapacity) {
				return STATE_NEED_TROOPS;
			}
			return ALL_FULL;
		}
	}

	public override void OnSync()
	{
		refreshLabels();
	}

	/// <summary>
	/// Adds the base HP and power of each hero in both lists to the cached fixture totals. It then
	/// picks one call to action from State, writes the count and total labels, and marks selector
	/// items as selected when their hero is in either list.
	/// </summary>
	protected void refreshLabels()
    {
		double totalHP = 0;
		double totalPower = 0;
        foreach (string heroId in Leaders)
        {
			EntityPersistentData heroData = GameState.Player.Heroes[heroId];
			
			GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(heroData.EntityTemplateId);
			Dictionary<string, Dictionary<string, float>> displayStats = entityTemplate.GetComponent<StatisticsComponent> ().GetAllStatsForDisplay(heroData.Stats);
				
			totalHP += displayStats["MaxHitPoints"]["base"];
			// The cast drops each hero's fraction before summing: powers 10.7 and 20.6 add up to
			// 30, not 31.
			totalPower += (int)entityTemplate.GetComponent<StatisticsComponent>().GetPower(heroData);
        }
		
        foreach (string heroId in Troops)
        {
			EntityPersistentData heroData = GameState.Player.Heroes[heroId];
			
			GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(heroData.EntityTemplateId);
			Dictionary<string, Dictionary<string, float>> displayStats = entityTemplate.GetComponent<StatisticsComponent> ().GetAllStatsForDisplay(heroData.Stats);
				
			totalHP += displayStats["MaxHitPoints"]["base"];
			totalPower += (int)entityTemplate.GetComponent<StatisticsComponent>().GetPower(heroData);
        }
		
		totalPower += TotalDefensePower;
		totalHP += TotalDefenseHP;
		
		// Both calls to action are hidden first, so only the one chosen below is shown.
		CTAWhiteLabel.gameObject.SetActive(false);
		CTABlueLabel.gameObject.SetActive(false);
		
        switch (State) {
		case STATE_NEED_GENERALS:
			CTABlueLabel.gameObject.SetActive(true);
			int generalsNeededCount = (leaderCapacity - Leaders.Count);
			// The number shown is the count of missing leaders, formatted with N0 digit grouping.
			CTABlueLabel.text = JB.LocWithParams("defense_popup_select_generals_cta", Hash.Create("number", generalsNeededCount.ToString("N0")));
			WarningLabel.gameObject.SetActive(true);
	        break;
		case STATE_NEED_TROOPS:
			CTAWhiteLabel.gameObject.SetActive(true);
			int troopsNeededCount = (heroCapacity - Troops.Count);
			CTAWhiteLabel.text = JB.LocWithParams("defense_popup_select_troops_cta", Hash.Create("number", troopsNeededCount.ToString("N0")));	
			WarningLabel.gameObject.SetActive(true);
	        break;
		default:
			CTABlueLabel.gameObject.SetActive(true);
			CTABlueLabel.text = JB.Loc("defense_popup_done_cta");
			WarningLabel.gameObject.SetActive(false);
			break;
		}

		
        LeaderCapacityLabel.text = JB.LocWithParams("attack_popup_generals_count", Hash.Create(
		        "number", Leaders.Count.ToString("N0"),
				"maximum", leaderCapacity.ToString("N0")));
		
        ArmyCapacityLabel.text = JB.LocWithParams("attack_popup_troops_count", Hash.Create(
		        "number", Troops.Count.ToString("N0"),
				"maximum", heroCapacity.ToString("N0")));
		
		ArmyPowerLabel.text = JB.LocWithParams("power_label", Hash.Create("power", totalPower.ToString("N0")));
		// Keeps the integer part of the displayed total.
		lastPower = (int)totalPower;
        ArmyHPLabel.text = JB.LocWithParams("attack_popup_hp_label", Hash.Create("number", totalHP.ToString("N0")));
				
		if(HeroSelector != null) {
			List<QuestHeroSelectItem> heroSelectItemList = HeroSelector.GetHeroSelectItems();
			if(heroSelectItemList != null)
			{
				foreach(var heroSelectItem in heroSelectItemList)
				{
					// Items in either list are selected and all others are cleared, so marks that
					// go stale after a removal get reset.
					if (Leaders.Contains(heroSelectItem.heroEntityId))
					{
						heroSelectItem.SetSelected(true);
					}
					else if (Troops.Contains(heroSelectItem.heroEntityId))
					{
						heroSelectItem.SetSelected(true);
					}
					else
					{
						heroSelectItem.SetSelected(false);
					}
				}
			}
		}
	}
	
	//INTERFACE METHODS BEGIN
		
	public bool EligibleForPVP(EntityPersistentData epd)
	{
		// Any hero counts as eligible here.
		return true;
	}

	/// <summary>
	/// True while either row still has a free slot.
	/// </summary>
	public bool CanAssignMore()
	{
       return Leaders.Count < leaderCapacity || Troops.Count < heroCapacity;
	}
    
	/// <summary>
	/// Toggles a hero: an id already in Leaders or Troops is removed. Otherwise it joins the leader
	/// row while that row is short, then the troop row, and when both are full a flyup shows
	/// instead. Example: leaderCapacity 1 with no leaders sends the first new pick to Leaders and
	/// the next to Troops. Here the rebuild runs at once, not a frame later.
	/// </summary>
	public void AssignHero(string heroId, int ParentIndex, QuestHeroSelectItem item) {
		if (Leaders.Contains (heroId)) {
			Leaders.Remove (heroId);
			refreshLabels();
			refreshLeaders();
			return;
		}
		
		if (Troops.Contains (heroId)) {
			Troops.Remove (heroId);
			refreshLabels();
			refreshTroops();
			return;
		}
		
		switch (State) {
		case STATE_NEED_GENERALS:
			Leaders.Add (heroId);
			refreshLabels();
			refreshLeaders();
			break;
		case STATE_NEED_TROOPS:
			Troops.Add (heroId);
			refreshLabels();
			refreshTroops();
			break;
		default:
			ServiceLocator.UIManager.ShowFlyupText(JB.Loc("defense_popup_squad_full_flyup"), FlyupTextBehavior.ERROR, "FlyupText");
			break;
		}		
	}
	
	/// <summary>
	/// Returns all of the player's heroes, with no filtering, sorted by Util.HeroSort.
	/// </summary>
	public List<EntityPersistentData> GetHeroes() 
	{	
		List<EntityPersistentData> heroAvailableList = new List<EntityPersistentData>();
		foreach (KeyValuePair<string, EntityPersistentData> pair in GameState.Player.Heroes) {
			
			GameObject go = ServiceLocator.EntityTemplates.getEntityTemplateByName(pair.Value.EntityTemplateId);
			
			heroAvailableList.Add(pair.Value);
		}
		heroAvailableList.Sort(Util.HeroSort);
		
		return heroAvailableList;
	}

    /// <summary>
    /// An empty id is ignored; any other id goes to RemoveHero.
    /// </summary>
    public void OnHeroChicletClicked(string heroId)
    {
        if (heroId == string.Empty)
        {
			return;
		}
        RemoveHero(heroId);
    }

	/// <summary>
	/// Writes the list references themselves into the player's defense fields, then asks PvpManager
	/// to sync. It restores the bottom HUD only if it was visible when Setup ran, and calls
	/// base.Close last.
	/// </summary>
	public override void Close()
	{
        GameState.Player.DefenseLeaders = Leaders;
		GameState.Player.DefenseTroops = Troops;
		ServiceLocator.PvpManager.SyncDefense(false, true);
		if (ShouldShowBottomHUD) {
			ServiceLocator.UIManager.TownHUD.ShowBottomHUD();	
		}
        base.Close();
    }
	
	public override void Cleanup() {
		base.Cleanup();
	}

    /// <summary>
    /// Shows the chiclet at index, fills it with the hero, and wires its click to
    /// OnHeroChicletClicked by name. It then moves it from the selector item's chiclet to the
    /// matching slot at 0.75 scale.
    /// </summary>
    private void setHeroChiclet(int index, EntityPersistentData heroData, QuestHeroSelectItem selectedItem)
    {
        HeroChiclet chiclet = HeroChiclets[index];
        chiclet.gameObject.SetActive(true);
        chiclet.Init(heroData, true, false);
        chiclet.AddButtonCallback(this, "OnHeroChicletClicked");
        chiclet.MoveAndScale(selectedItem.HeroChiclet.gameObject, HeroChicletSlots[index].gameObject, new Vector3(.75f, .75f, .75f));
    }

    /// <summary>
    /// Finds the position of the first chiclet whose hero EntityId matches, clears selectedHeroes
    /// at that same position, hides the chiclet and refreshes the labels. When no chiclet matches,
    /// nothing changes.
    /// </summary>
    public void RemoveHero(string heroID)
    {
        HeroChiclet HeroToRemove = null;
        int i = 0;
        foreach (HeroChiclet chiclet in HeroChiclets)
        {
            if (chiclet != null && chiclet.heroData != null && chiclet.heroData.EntityId == heroID)
            {
                HeroToRemove = chiclet;
                break;
            }
			++i;
        }

        if (HeroToRemove == null)
            return;

        selectedHeroes[i] = null;
        HeroToRemove.gameObject.SetActive(false);

        refreshLabels();
    }
	
	//quests
	public bool HasHeroAvailableToStaff {
		// True as soon as one player hero is in neither list and IsHeroAvailable says yes; false
		// if no such hero exists.
		get {
			foreach (KeyValuePair<string, EntityPersistentData> pair in GameState.Player.Heroes)
	        {
	            var id = pair.Key;
				if (!Leaders.Contains(id) && !Troops.Contains(id) && GameState.Player.IsHeroAvailable(id))
				{
					return true;
				}
	        }
			return false;
		}
	}
	

	/// <summary>
	/// Reads the hero's quest time left. If it is positive, it records a prompt stat and opens a
	/// RushPopup that calls OnRushQuestConfirmed on this popup by name. If it is zero or less, it
	/// shows the collect flyup instead.
	/// </summary>
	public void RushHeroQuest(string heroID)
	{
		RushHeroId = heroID;
						
		EntityPersistentData heroData = ServiceLocator.HeroManager.GetHeroQuestData(RushHeroId);
		GameObject shelfEntity = ServiceLocator.EntityTemplates.getEntityTemplateByName(heroData.EntityTemplateId);
		QuestComponent quest = shelfEntity.GetComponent<QuestComponent>();
		int rushTimeRemaining = quest.GetTimeRemaining(heroData);
		if (rushTimeRemaining > 0) {
			ServiceLocator.Stats.Count("ui", "rush_prompt", "quest", heroData.EntityTemplateId);
			RushPopup rp = ServiceLocator.UIManager.OpenPopupImmediate<RushPopup>("RushPopup", true, false);				
			rp.Setup(JB.Loc("rush_quest_title"), JB.Loc("rush_quest_body"), "OK", this, "OnRushQuestConfirmed", rushTimeRemaining, quest.Requirements);
		} else {
			ServiceLocator.UIManager.ShowFlyupText(JB.Loc("collect_hero_quest"), FlyupTextBehavior.DEFAULT, "FlyupText");
		}
			
	}

	/// <summary>
	/// On failure with needsResources set, the rush cost is worked out from the time left. The
	/// out-of-resource UI then opens with this method named as its retry callback. A failure
	/// without needsResources shows nothing.
	/// </summary>
	public void OnRushQuestConfirmed()
	{
		EntityPersistentData heroData = ServiceLocator.HeroManager.GetHeroQuestData(RushHeroId);
        bool needsResources = false;
        bool success = ServiceLocator.QuestManager.RushQuest(heroData.EntityId, false, false, null, out needsResources);
		if (!success) {
            if (needsResources) {
                GameObject shelfEntity = ServiceLocator.EntityTemplates.getEntityTemplateByName(heroData.EntityTemplateId);
                QuestComponent quest = shelfEntity.GetComponent<QuestComponent>();
                Dictionary<string, object> paramsDictionary = new Dictionary<string, object>();
                paramsDictionary["timeRemaining"] = quest.GetTimeRemaining(heroData);
                Dictionary<string, int> resourceDeltas = quest.Requirements.GetConsumeDeltas("Rush", paramsDictionary);
					
                ServiceLocator.UIManager.ShowOutOfResource(resourceDeltas, "quest_rush", heroData.EntityTemplateId, this, "OnRushQuestConfirmed");
				ServiceLocator.Stats.Count("ui", "rush_fail", "quest", heroData.EntityTemplateId);
			}
		} else {
			ServiceLocator.Stats.Count("ui", "rush_complete", "quest", heroData.EntityTemplateId);
			ServiceLocator.UIManager.ShowFlyupText(JB.Loc("collect_hero_quest"), FlyupTextBehavior.DEFAULT, "FlyupText");
		}

	}
	
	//Recruit
	public void RushHeroRecruit(string heroID)
	{		
		// Same flow as RushHeroQuest, using recruitment data, the RecruitmentComponent's time
		// left, and OnRushRecruitConfirmed as the callback.
		RushHeroId = heroID;
						
		EntityPersistentData heroData = ServiceLocator.HeroManager.GetHeroRecruitmentData(RushHeroId);
		GameObject go = ServiceLocator.EntityTemplates.getEntityTemplateByName(heroData.EntityTemplateId);
		RecruitmentComponent rc = go.GetComponent<RecruitmentComponent>();
		int rushTimeRemaining = rc.GetTimeRemaining(heroData);
		if (rushTimeRemaining > 0) {
			RushPopup rp = ServiceLocator.UIManager.OpenPopupImmediate<RushPopup>("RushPopup", true, false);								
			ServiceLocator.Stats.Count("ui", "rush_prompt", "portal", heroData.EntityTemplateId);
			rp.Setup(JB.Loc("rush_recruitment_title"), JB.Loc("rush_recruitment_body"), "OK", this, "OnRushRecruitConfirmed", rushTimeRemaining, rc.RecruitRequirements);
		} else {
			ServiceLocator.UIManager.ShowFlyupText(JB.Loc("collect_hero_recruit"), FlyupTextBehavior.DEFAULT, "FlyupText");
		}
        
	}
	
    public void OnRushRecruitConfirmed()
    {
		// Unlike the quest version, every failed rush here records a fail stat and opens the
		// out-of-resource UI.
		EntityPersistentData heroData = ServiceLocator.HeroManager.GetHeroRecruitmentData(RushHeroId);
		bool success = ServiceLocator.RecruitmentManager.RushRecruit(heroData.EntityId);
		if (!success) {
			ServiceLocator.Stats.Count("ui", "rush_fail", "portal", heroData.EntityTemplateId);
			GameObject go = ServiceLocator.EntityTemplates.getEntityTemplateByName(heroData.EntityTemplateId);
			RecruitmentComponent rc = go.GetComponent<RecruitmentComponent>();
			Dictionary<string, object> paramsDictionary = new Dictionary<string, object>();
			paramsDictionary["timeRemaining"] = rc.GetTimeRemaining(heroData);
			Dictionary<string, int> resourceDeltas = rc.RecruitRequirements.GetConsumeDeltas("Rush", paramsDictionary);
				
			ServiceLocator.UIManager.ShowOutOfResource(resourceDeltas, "portal_rush", heroData.EntityTemplateId, this, "OnRushRecruitConfirmed");
		} else {
			ServiceLocator.Stats.Count("ui", "rush_complete", "portal", heroData.EntityTemplateId);
			ServiceLocator.UIManager.ShowFlyupText(JB.Loc("collect_hero_recruit"), FlyupTextBehavior.DEFAULT, "FlyupText");
		}

	}

	#region IHeroSelectInterface implementation
	/// <summary>
	/// Returns no template id; CurrentSelectedHeroes hands out the selectedHeroes array itself, not
	/// a copy.
	/// </summary>
	public string CurrentEntityTemplateId()
	{
		return null;
	}
	public string[] CurrentSelectedHeroes()
	{
		return this.selectedHeroes;
	}
	public HeroSelectIconType GetHeroSelectIconType()
	{
		// Tells the selector to show attribute icons on its items.
		return HeroSelectIconType.Attribute;
	}
	public void OnHeroSelectClosed()
	{
	}
	#endregion
}
