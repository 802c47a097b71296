/*
 * Lets the player build an attack party of leaders and troops, then starts one of three fights:
 * PvP matchmaking, a revenge fight against a given opponent, or a node combat named by a template
 * id. Setup reads slot capacities from player counters, prefills the Leaders and Troops lists,
 * builds the weapon row from the war colleges, then rebuilds the leader and troop rows and the
 * labels. Leaders and Troops are the shared state. Chiclet clicks, AssignHero from the hero
 * selector and AutoFillClicked all change them, and each change is followed by refreshLabels and a
 * rebuild of the matching row. OnBattleClicked checks the party, resources and shield before
 * StartCombat hands both lists to PvpManager.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Implements IHeroSelectInterface so the embedded QuestHeroSelectPopup can toggle heroes through
/// AssignHero and read CurrentSelectedHeroes.
/// </summary>
public class AttackPopup : PopupBehavior, IHeroSelectInterface
{
	/// <summary>
	/// Values returned by State. Because State tests leaders first, leader slots are always filled
	/// before troop slots.
	/// </summary>
	protected const int STATE_NEED_GENERALS = 0;
	protected const int STATE_NEED_TROOPS = 1;
	protected const int ALL_FULL = 2;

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
	public UIGrid CritterScrollPanel;
	public UIPanel CritterScrollContainer;
	
	public UILabel CTAWhiteLabel;
	public UILabel CTABlueLabel;
	
	public UILabel CostLabel;
	public UISprite CostIcon;
	public UILabel FoodCostLabel;
	public UISprite FoodCostIcon;
	
	/// <summary>
	/// Hero entity ids chosen as leaders, in insertion order. They are not serialized, and Setup
	/// replaces the list on every call.
	/// </summary>
	[NonSerialized]
	public List<string> Leaders;
	/// <summary>
	/// Hero entity ids chosen as troops. This list is kept disjoint from Leaders by every add path
	/// in this class.
	/// </summary>
	[NonSerialized]
	public List<string> Troops;

	/// <summary>
	/// Holds the hero being rushed between RushHeroQuest or RushHeroRecruit and the confirm
	/// callback. The popups call that callback by name without arguments, so the id has to be
	/// stored here.
	/// </summary>
	protected string RushHeroId;
	
	/// <summary>
	/// Sized heroCapacity + leaderCapacity in Setup. For example, ArmyMax 6 and LeaderMax 3 give 9
	/// entries. CurrentSelectedHeroes returns this array.
	/// </summary>
	protected string[] selectedHeroes;
	protected List<GameObject> WeaponChiclets;
	protected List<HeroChiclet> HeroChiclets;
	protected List<HeroChiclet> HeroChicletSlots;
	protected List<EntityPersistentData> WarColleges;
	protected int leaderCapacity;
	protected int heroCapacity;
	protected int numHeroesSelected = 0;
	protected int numWeaponsStored;
	/// <summary>
	/// Summed stats of the stored weapons, computed in setupWeapons. refreshLabels uses them as the
	/// starting totals before adding heroes.
	/// </summary>
	protected double weaponPower;
	protected double weaponHP;
	/// <summary>
	/// Integer army power from the last refreshLabels call. It is sent with node and revenge combat
	/// requests.
	/// </summary>
	protected int lastPower;
	/// <summary>
	/// A non-null value means a revenge fight. When both this and combatId are null, the popup is
	/// in matchmaking mode.
	/// </summary>
	protected PvpBattleResult opponentId;
	protected string combatId;
	protected CombatComponent combatConfig;
	/// <summary>
	/// Set just before StartCombat so repeated battle clicks cannot start a second request.
	/// </summary>
	protected bool startedRequest = false;
	/// <summary>
	/// Becomes true in setupWeapons when the stored weapon types leave no empty storage slot. It is
	/// passed to every combat start call.
	/// </summary>
	protected bool AreUnitsFullyStaffed = false;

	/// <summary>
	/// One background per leader slot, index-aligned with the leader row. Entries are created only
	/// before the popup is Initialized and are reused after that.
	/// </summary>
	public List<GameObject> LeaderBackgrounds = new List<GameObject>();

	[NonSerialized]
	public List<HeroChiclet> LeaderChiclets = new List<HeroChiclet>();
	[NonSerialized]
	public List<HeroChiclet> TroopChiclets = new List<HeroChiclet>();
	[NonSerialized]
	public List<HeroChiclet> CritterChiclets = new List<HeroChiclet>();

	protected bool killMusic = false;
	/// <summary>
	/// Set 0.5 s after OnOpen. Close and OnBattleClicked do nothing until it is true.
	/// </summary>
	protected bool didShift = false;
	protected string RelatedQuestEntityTemplateId;
	protected List<string> requiredLeaders;

	public QuestHeroSelectPopup HeroSelector;
	/// <summary>
	/// Whether the town bottom HUD was visible when Setup ran. Close restores the HUD only if this
	/// is still true.
	/// </summary>
	protected bool ShouldShowBottomHUD = true;

	/// <summary>
	/// Order matters here. The lists must exist and the capacities must be read before
	/// AttemptAutoPopulate, which caps additions by them. setupWeapons must run before
	/// refreshLabels, because weaponPower and weaponHP seed the displayed totals.
	/// </summary>
	public void Setup(PvpBattleResult targetOpponent = null, string combatEntityTemplateId = null, string relatedQuestEntityTemplateId = null, List<string> requiredLeaders = null)
	{
		RelatedQuestEntityTemplateId = relatedQuestEntityTemplateId;
		Leaders = new List<string>();
		Troops = new List<string>();
		opponentId = targetOpponent;
		this.requiredLeaders = requiredLeaders;
		// Starts fully transparent so OnOpen can fade it in over 0.25 s.
		ScrollContainer.gameObject.GetComponent<UIRect>().alpha = 0;

		combatId = combatEntityTemplateId;
		if (combatId != null) {
			combatConfig = ServiceLocator.EntityTemplates.getEntityTemplateByName(combatId).GetComponent<CombatComponent>();
		}
		TitleLabel.text = JB.Loc("attack_popup_title");

		RefocusOnBuilding = false;
		heroCapacity = (int)GameState.Player.GetCounterValue("ArmyMax");
		leaderCapacity = (int)GameState.Player.GetCounterValue("LeaderMax");
		selectedHeroes = new string[heroCapacity + leaderCapacity];
		AttemptAutoPopulate();
		setupWeapons();
		refreshLabels();
		refreshLeaders();
		refreshTroops();
		// Records visibility before hiding, so a HUD that was already hidden stays hidden after
		// Close.
		ShouldShowBottomHUD = ServiceLocator.UIManager.TownHUD.BottomHUDVisible;
		ServiceLocator.UIManager.TownHUD.HideBottomHUD();
		ServiceLocator.UIManager.OnPopupReady(this);
	}
	
	/// <summary>
	/// Required leaders take precedence. Preferred staffing is used only when no required leaders
	/// were given and the game constant enables it.
	/// </summary>
	protected void AttemptAutoPopulate()
	{
		if (requiredLeaders != null && requiredLeaders.Count > 0)
		{
			AutoPopuplateFromRequiredLeaders();
		}
		else if (GameConstants.ENABLE_PREFERRED_STAFFING)
		{
			AutoPopulateFromPreferredStaffing();
		}
	}
	
	/// <summary>
	/// Adds every owned hero whose template id is in requiredLeaders, until leaderCapacity is
	/// reached, in the dictionary's enumeration order. It does not check availability, so a busy
	/// required leader can be added. That leader then blocks the attack through
	/// RequiredLeadersAreClearForFlight.
	/// </summary>
	protected void AutoPopuplateFromRequiredLeaders()
	{
		foreach(KeyValuePair<string, EntityPersistentData> kvp in GameState.Player.Heroes)
		{
			string heroId = kvp.Key;
			if(requiredLeaders.Contains(kvp.Value.EntityTemplateId) && !Leaders.Contains(heroId) && !Troops.Contains(heroId) && Leaders.Count < leaderCapacity)
			{
				Leaders.Add(heroId);
			}
		}
	}
	
	/// <summary>
	/// Restores the party saved by SetPreferredAttackConfiguration, leaders first and then troops.
	/// An id is skipped if it is already in either list, if the player no longer owns the hero, if
	/// the hero is unavailable, or if the target list is full.
	/// </summary>
	protected void AutoPopulateFromPreferredStaffing()
	{
		foreach(string id in ServiceLocator.PvpManager.PreferredLeaders)
		{
			if(!Leaders.Contains(id) && !Troops.Contains(id) && Leaders.Count < leaderCapacity && GameState.Player.Heroes.ContainsKey(id) && GameState.Player.IsHeroAvailable(id))
			{
				Leaders.Add(id);
			}
		}
		
		foreach(string id in ServiceLocator.PvpManager.PreferredTroops)
		{
			if(!Leaders.Contains(id) && !Troops.Contains(id) && Troops.Count < heroCapacity && GameState.Player.Heroes.ContainsKey(id) && GameState.Player.IsHeroAvailable(id))
			{
				Troops.Add(id);
			}
		}
	}
	
	public override void OnOpen()
	{
		HeroSelector.Setup(this, 0, null, true);
		TweenUtil.FadeIn(ScrollContainer.gameObject, 0.25f, 0f);
		// ShiftMusic runs after half a second and unlocks Close and the battle button.
		this.SetTimeout(0.5f, ShiftMusic);
		refreshLabels();

		base.OnOpen();
	}

	public void ShiftMusic()
	{
		didShift = true;
	}

	/// <summary>
	/// Puts all four scroll panels one depth above the popup's own panel so they draw on top of it.
	/// </summary>
	public override void PlayOpenAnim()
	{
		ScrollContainer.depth = (int)(gameObject.GetComponent<UIPanel>().depth + 1);
		TroopScrollContainer.depth = (int)(gameObject.GetComponent<UIPanel>().depth + 1);
		LeaderScrollContainer.depth = (int)(gameObject.GetComponent<UIPanel>().depth + 1);
		CritterScrollContainer.depth = (int)(gameObject.GetComponent<UIPanel>().depth + 1);
		base.PlayOpenAnim();
		UpdateAttackButton();
	}

	/// <summary>
	/// Tints every UISprite child of the background at index, except a child named "Black", with
	/// the active or the inactive color. index must be below LeaderBackgrounds.Count.
	/// </summary>
	public void setLeaderBackground(bool active, int index)
	{
		GameObject background = LeaderBackgrounds[index];
		foreach( Transform child in background.transform )
		{
			if(child != null && child.gameObject.name != "Black" && child.gameObject.GetComponent<UISprite>() != null)
			{
				if(active)
				{
					child.gameObject.GetComponent<UISprite>().color = new Color(0f,0.7294118f, 0.87450981f, 1f);
				}
				else
				{
					child.gameObject.GetComponent<UISprite>().color = new Color(0.627451f,0.07450981f,0.05490196f, 1f);
				}
			}
		}
	}

	/// <summary>
	/// Creates a LeaderBackground prefab as a sibling of the leader scroll container, places it at
	/// the given world position and returns it for LeaderBackgrounds.
	/// </summary>
	public GameObject setLeaderBackground(Vector3 pos)
	{
		GameObject background = ServiceLocator.ResourceCache.FetchPrefabFromDisk("LeaderBackground");
		LeaderScrollContainer.gameObject.transform.parent.gameObject.AddChild(background);
		background.transform.position = pos;
		background.transform.localScale = Vector3.one;
		return background;
	}

	/// <summary>
	/// Destroys the row, then rebuilds it with filled slots followed by empty slots up to
	/// leaderCapacity. For example, capacity 3 with 1 leader gives one filled and two empty
	/// chiclets, and i runs from 0 to 2 over LeaderBackgrounds. DestroyImmediate removes the old
	/// children before Reposition lays out the new ones.
	/// </summary>
	public void refreshLeaders()
	{
		LeaderChiclets = new List<HeroChiclet>();
		foreach(Transform child in LeaderScrollPanel.GetChildList())
		{
			LeaderScrollPanel.RemoveChild(child);
			UnityEngine.Object.DestroyImmediate(child.gameObject);
		}

		int i = 0;
		foreach(string heroId in Leaders)
		{
			GameObject templateGO = ServiceLocator.ResourceCache.FetchPrefabFromDisk("HeroChiclet");
			HeroChiclet chic = templateGO.GetComponent<HeroChiclet>();
			chic.LabelMode = HeroLabelMode.LevelAndBanner;
			// Heroes[heroId] requires the id to still be owned by the player, otherwise the lookup
			// throws.
			chic.Init(GameState.Player.Heroes[heroId],true,true);
			chic.SetLevelLabel(GameState.Player.Heroes[heroId].Stats.Level);
			chic.LevelLabel.transform.localPosition = new Vector3(chic.LevelLabel.transform.localPosition.x, chic.LevelLabel.transform.localPosition.y - 10, chic.LevelLabel.transform.localPosition.z); //correct to new art
			
			LeaderChiclets.Add(chic);
			templateGO.GetComponent<UIDragScrollView>().enabled = true;
			templateGO.GetComponent<UIButton>().enabled = true;
			templateGO.GetComponent<BoxCollider>().enabled = true;
			templateGO.GetComponent<UIDragScrollView>().scrollView = LeaderScrollPanel.transform.parent.gameObject.GetComponent<UIScrollView>();
			templateGO.GetComponent<UIButton>().onClick.Add(GetLeaderClickedDelegate(heroId));
			templateGO.name = heroId+"_leader";
			LeaderScrollPanel.AddChild(templateGO.transform);
			templateGO.transform.localScale = new Vector3(0.75f, 0.75f, 1);
			// Backgrounds are added only on the first build. Later builds recolor them by index,
			// which relies on the slot count staying at leaderCapacity.
			if (!Initialized)
			{
				LeaderBackgrounds.Add( setLeaderBackground( templateGO.transform.position ) );
			}
			// A leader who is questing or recruiting, and so is not available, gets the inactive
			// tint.
			setLeaderBackground(GameState.Player.IsHeroAvailable(heroId),i);
			i++;
		}

		// If Leaders ever exceeds capacity, n is negative and no empty slots are added.
		int n = leaderCapacity - Leaders.Count;
		for(int x = 0; x < n; x++)
		{
			GameObject templateGO = ServiceLocator.ResourceCache.FetchPrefabFromDisk("HeroChiclet");
			HeroChiclet chic = templateGO.GetComponent<HeroChiclet>();
			chic.LabelMode = HeroLabelMode.LevelOnly;
			chic.EmptySlotGO.SetActive(true);
			LeaderChiclets.Add(chic);
			templateGO.GetComponent<UIDragScrollView>().enabled = true;
			templateGO.GetComponent<UIButton>().enabled = true;
			templateGO.GetComponent<BoxCollider>().enabled = true;
			templateGO.GetComponent<UISprite>().enabled = false;
			chic.Border.gameObject.SetActive(false);
			templateGO.GetComponent<UIDragScrollView>().scrollView = LeaderScrollPanel.transform.parent.gameObject.GetComponent<UIScrollView>();
			templateGO.name = x+"_leader_empty";
			LeaderScrollPanel.AddChild(templateGO.transform);
			templateGO.transform.localScale = new Vector3(0.75f, 0.75f, 1);
			if (!Initialized)
			{
				LeaderBackgrounds.Add( setLeaderBackground( templateGO.transform.position ) );
			}
			setLeaderBackground(true, i);
			i++;
		}
		UpdateCostLabel();
		LeaderScrollPanel.Reposition();
	}

	/// <summary>
	/// Clicking a leader removes it, except for required leaders. Those stay in the list: an
	/// available one shows an error, a questing one opens the quest rush, a recruiting one opens
	/// the recruit rush, and any other state shows a not-available error.
	/// </summary>
	public void onLeaderClicked(string heroId)
	{
		if(Leaders.Contains(heroId))
		{
			EntityPersistentData hero = GameState.Player.Heroes[heroId];
			string templateId = hero.EntityTemplateId;
			
			if(requiredLeaders != null && requiredLeaders.Count > 0 && requiredLeaders.Contains(templateId))
			{
				if(GameState.Player.IsHeroAvailable(heroId))
				{
					ServiceLocator.UIManager.ShowFlyupText(JB.Loc("attack_popup_leader_is_required"), FlyupTextBehavior.ERROR);
				}
				else if(GameState.Player.IsHeroQuesting(heroId))
				{
					RushHeroQuest(heroId);
				}
				else if(GameState.Player.IsHeroRecruiting(heroId))
				{
					RushHeroRecruit(heroId);
				}
				else
				{
					ServiceLocator.UIManager.ShowFlyupText(JB.Loc("attack_popup_required_leader_not_available"), FlyupTextBehavior.ERROR);
				}
				return;
			}
			Leaders.Remove(heroId);
			// The rebuild destroys the chiclet that was clicked, so it runs at the end of the
			// frame instead of inside its own click callback.
			StartCoroutine(RefreshLeaders());
		}
	}
	
	protected IEnumerator RefreshLeaders()
	{
		yield return new WaitForEndOfFrame();
		refreshLeaders();
		refreshLabels();
	}
	
	
	public void onTroopClicked(string heroId)
	{
		if(Troops.Contains(heroId))
		{
			Troops.Remove(heroId);
			StartCoroutine(RefreshTroops());
		}
	}
	
	protected IEnumerator RefreshTroops()
	{
		yield return new WaitForEndOfFrame();
		refreshTroops();
		refreshLabels();		
	}
	
	/// <summary>
	/// The matchmaking coin cost comes from the tuning table for the player's GuildhallLevel
	/// counter.
	/// </summary>
	public int GetCost()
	{
		int level = (int)GameState.Player.Counters["GuildhallLevel"];
		return ServiceLocator.GameTuningManager.GetFindOpponentCost(level);
	}
	
	/// <summary>
	/// Node combat uses the FoodRequired value of the combat template. Matchmaking and revenge both
	/// use the tuning food cost for the GarrisonLevel counter.
	/// </summary>
	public int GetFoodCost()
	{
		if (combatId != null)
		{
			//node combat
			GameObject combatConfigRoot = ServiceLocator.EntityTemplates.getEntityTemplateByName(combatId);
			CombatComponent Component = combatConfigRoot.GetComponent<CombatComponent>();
			return Component.FoodRequired;
		}
		else
		{
			int level = (int)GameState.Player.GetCounterValue("GarrisonLevel");
			return ServiceLocator.GameTuningManager.GetFindOpponentFoodCost(level);
		}
	}
	
	public void UpdateCostLabel()
	{
		// The coin cost is shown only in matchmaking mode, because only that mode charges coins in
		// OnBattleClicked.
		if (combatId == null && opponentId == null)
		{
			CostLabel.text = GetCost().ToString("N0");
			CostLabel.gameObject.SetActive(true);
			CostIcon.gameObject.SetActive(true);
		}
		else
		{
			CostLabel.gameObject.SetActive(false);
			CostIcon.gameObject.SetActive(false);
		}
		
		int foodCost = GetFoodCost();
		if(foodCost > 0)
		{
			FoodCostLabel.gameObject.SetActive(true);
			FoodCostIcon.gameObject.SetActive(true);
			int currentFood = (int)GameState.Player.GetResourceValue("e_resource_food");
			// If the player lacks food, the text gets a color prefix. For example, cost 50 with 30
			// food gives a foodDiff of 20, so the text is colored.
			int foodDiff = foodCost - currentFood;
			if(foodDiff > 0)
			{
				FoodCostLabel.text = "[DF2900]"+JB.LocWithParams("attack_popup_food_per_fight", Hash.Create("amount",foodCost.ToString("N0")));
			}
			else
			{
				FoodCostLabel.text = JB.LocWithParams("attack_popup_food_per_fight", Hash.Create("amount",foodCost.ToString("N0")));
			}
		}
		else
		{
			FoodCostLabel.gameObject.SetActive(false);
			FoodCostIcon.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// The closure captures heroId, so each chiclet's button removes its own hero.
	/// </summary>
	public EventDelegate GetLeaderClickedDelegate(string heroId)
	{
		return new EventDelegate(delegate()
		{
			onLeaderClicked(heroId);
		});
	}
	
	public EventDelegate GetTroopClickedDelegate(string heroId)
	{
		return new EventDelegate(delegate()
		{
			onTroopClicked(heroId);
		});
	}
	
	/// <summary>
	/// Same rebuild as refreshLeaders, without backgrounds: filled troop chiclets first, then empty
	/// slots up to heroCapacity.
	/// </summary>
	public void refreshTroops()
	{
		TroopChiclets = new List<HeroChiclet>();
		foreach(Transform child in TroopScrollPanel.GetChildList())
		{
			TroopScrollPanel.RemoveChild(child);
			UnityEngine.Object.DestroyImmediate(child.gameObject);
		}

		foreach(string heroId in Troops)
		{
			GameObject templateGO = ServiceLocator.ResourceCache.FetchPrefabFromDisk("HeroChiclet");
			HeroChiclet chic = templateGO.GetComponent<HeroChiclet>();
			chic.LabelMode = HeroLabelMode.LevelAndBanner;
			chic.Init(GameState.Player.Heroes[heroId],true,true);
			chic.SetLevelLabel(GameState.Player.Heroes[heroId].Stats.Level);
			TroopChiclets.Add(chic);
			templateGO.GetComponent<UIDragScrollView>().enabled = true;
			templateGO.GetComponent<UIButton>().enabled = true;
			templateGO.GetComponent<BoxCollider>().enabled = true;
			templateGO.GetComponent<UIDragScrollView>().scrollView = TroopScrollPanel.transform.parent.gameObject.GetComponent<UIScrollView>();
			templateGO.GetComponent<UIButton>().onClick.Add(GetTroopClickedDelegate(heroId));
			templateGO.name = heroId+"_troop";
			TroopScrollPanel.AddChild(templateGO.transform);
			templateGO.transform.localScale = new Vector3(0.75f, 0.75f, 1);
		}

		int n = heroCapacity - Troops.Count;
		for(int x = 0; x < n; x++)
		{
			GameObject templateGO = ServiceLocator.ResourceCache.FetchPrefabFromDisk("HeroChiclet");
			HeroChiclet chic = templateGO.GetComponent<HeroChiclet>();
			chic.LabelMode = HeroLabelMode.LevelOnly;
			chic.EmptySlotGO.SetActive(true);
			TroopChiclets.Add(chic);
			templateGO.GetComponent<UIDragScrollView>().enabled = true;
			templateGO.GetComponent<UIButton>().enabled = true;
			templateGO.GetComponent<BoxCollider>().enabled = true;
			templateGO.GetComponent<UISprite>().enabled = false;
			chic.Border.gameObject.SetActive(false);
			templateGO.GetComponent<UIDragScrollView>().scrollView = TroopScrollPanel.transform.parent.gameObject.GetComponent<UIScrollView>();
			templateGO.name = x+"_troop_empty";
			TroopScrollPanel.AddChild(templateGO.transform);
			templateGO.transform.localScale = new Vector3(0.75f, 0.75f, 1);
		}
		TroopScrollPanel.Reposition();
	}
	
	/// <summary>
	/// Example: leaderCapacity 3 with 3 leaders, and heroCapacity 6 with 4 troops, gives
	/// STATE_NEED_TROOPS. With 6 troops it gives ALL_FULL.
	/// </summary>
	public int State
	{
		get
		{
			if(Leaders.Count < leaderCapacity)
			{
				return STATE_NEED_GENERALS;
			}
			else if(Troops.Count < heroCapacity)
			{
				return STATE_NEED_TROOPS;
			}
			else
			{
				return ALL_FULL;
			}
		}
	}

	public override void OnSync()
	{
		refreshLabels();
	}
	
	/// <summary>
	/// Starts from the weapon totals, then adds each leader's and troop's base MaxHitPoints and
	/// power, with each hero's power truncated to int. The CTA is then picked by State, and the
	/// count, power and HP labels, the attack button and the selector marks are updated.
	/// </summary>
	protected void refreshLabels()
	{
		double totalHP = weaponHP;
		double totalPower = weaponPower;
		
		foreach(string leaderId in Leaders)
		{
			EntityPersistentData hero = GameState.Player.Heroes[leaderId];
			GameObject templateConfig = ServiceLocator.EntityTemplates.getEntityTemplateByName(hero.EntityTemplateId);
			Dictionary<string, Dictionary<string, float>> stats = templateConfig.GetComponent<StatisticsComponent>().GetAllStatsForDisplay(hero.Stats);
			// Expects the display stats of every hero to contain a "MaxHitPoints" entry with a
			// "base" key, otherwise the lookup throws.
			totalHP += stats["MaxHitPoints"]["base"];
			totalPower += (int)templateConfig.GetComponent<StatisticsComponent>().GetPower(hero);
		}
		
		foreach(string heroId in Troops)
		{
			EntityPersistentData hero = GameState.Player.Heroes[heroId];
			GameObject templateConfig = ServiceLocator.EntityTemplates.getEntityTemplateByName(hero.EntityTemplateId);
			Dictionary<string, Dictionary<string, float>> stats = templateConfig.GetComponent<StatisticsComponent>().GetAllStatsForDisplay(hero.Stats);
			totalHP += stats["MaxHitPoints"]["base"];
			totalPower += (int)templateConfig.GetComponent<StatisticsComponent>().GetPower(hero);
		}
		
		CTAWhiteLabel.gameObject.SetActive(false);
		CTABlueLabel.gameObject.SetActive(false);
		switch(State)
		{
		case STATE_NEED_GENERALS:
			CTABlueLabel.gameObject.SetActive(true);
			int nLeaders = leaderCapacity - Leaders.Count;
			CTABlueLabel.text = JB.LocWithParams("attack_popup_select_generals_cta", Hash.Create("number",nLeaders.ToString("N0")));
			break;
		case STATE_NEED_TROOPS:
			CTAWhiteLabel.gameObject.SetActive(true);
			int nTroops = heroCapacity - Troops.Count;
			CTAWhiteLabel.text = JB.LocWithParams("attack_popup_select_troops_cta", Hash.Create("number", nTroops.ToString("N0")));
			break;
		// ALL_FULL and any unexpected value share the blue "done" call to action.
		case ALL_FULL:
		default:
			CTABlueLabel.gameObject.SetActive(true);
			CTABlueLabel.text = JB.Loc("attack_popup_done_cta");
			break;
		}

		LeaderCapacityLabel.text = JB.LocWithParams("attack_popup_generals_count", Hash.Create("number",Leaders.Count.ToString("N0"),"maximum",leaderCapacity.ToString("N0")));
		ArmyCapacityLabel.text = JB.LocWithParams("attack_popup_troops_count", Hash.Create("number",Troops.Count.ToString("N0"),"maximum",heroCapacity.ToString("N0")));
		ArmyPowerLabel.text = JB.LocWithParams("power_label", Hash.Create("power",totalPower.ToString("N0")));
		lastPower = (int)totalPower;
		ArmyHPLabel.text = JB.LocWithParams("attack_popup_hp_label", Hash.Create("number",totalHP.ToString("N0")));
		
		UpdateAttackButton();
		
		// Matchmaking shows "select opponent". Node and revenge fights show "fight" with the label
		// moved down 10 units.
		if (combatId == null && opponentId == null)
		{
			SelectOpponentButtonLabel.text = JB.Loc("button_label_select_opponent");
			SelectOpponentButtonLabel.transform.localPosition = new Vector3(13f,9f,0);
		}
		else
		{
			SelectOpponentButtonLabel.text = JB.Loc("button_label_fight");
			SelectOpponentButtonLabel.transform.localPosition = new Vector3(13f,-1f,0);
		}
		
		// Marks every selector item whose hero is in either list as selected and clears all
		// others, keeping the selector in sync with the lists.
		if(HeroSelector != null)
		{
			List<QuestHeroSelectItem> items = HeroSelector.GetHeroSelectItems();
			if(items != null) 
			{
				foreach(QuestHeroSelectItem item in items)
				{
					if(Leaders.Contains(item.heroEntityId))
					{
						item.SetSelected(true, false);
					}
					else if(Troops.Contains(item.heroEntityId))
					{
						item.SetSelected(true, false);
					}
					else
					{
						item.SetSelected(false, false);
					}
				}
			}
		}
	}

	public bool EligibleForPVP( EntityPersistentData epd )
	{
		return true; // Any hero can go into PvP
	}
	
	public bool CanAssignMore()
	{
		return Leaders.Count < leaderCapacity || Troops.Count < heroCapacity;
	}

	/// <summary>
	/// Walks all owned heroes in Util.HeroSort order and skips unavailable or already assigned
	/// ones. It fills leaders until full, then troops. A full party, or a pass that adds nobody,
	/// shows an error, and the rows are rebuilt only when something was added.
	/// </summary>
	public void AutoFillClicked()
	{
		if( Leaders.Count >= leaderCapacity && Troops.Count >= heroCapacity )
		{
			ServiceLocator.UIManager.ShowFlyupText(JB.Loc("attack_popup_squad_full_error"), FlyupTextBehavior.ERROR);
		}
		else
		{
			int nAdds = 0;
			List<EntityPersistentData> heroes = GetHeroes();
			foreach( EntityPersistentData hero in heroes )
			{
				if(!GameState.Player.IsHeroAvailable(hero.EntityId))
				{
					continue;
				}
				if(Leaders.Count < leaderCapacity)
				{
					if(!Leaders.Contains(hero.EntityId) && !Troops.Contains(hero.EntityId))
					{
						Leaders.Add(hero.EntityId); //only add heroes that aren't busy
						nAdds += 1;
					}
				}
				else if( Troops.Count < heroCapacity )
				{
					if(!Leaders.Contains(hero.EntityId) && !Troops.Contains(hero.EntityId))
					{
						Troops.Add(hero.EntityId); //only add heroes that aren't busy
						nAdds += 1;
					}
				}
			}

			if( nAdds <= 0 )
			{
				ServiceLocator.UIManager.ShowFlyupText(JB.Loc("attack_hero_limit"), FlyupTextBehavior.ERROR);
			}
			else
			{
				refreshLabels();
				refreshTroops();
				refreshLeaders();
			}
		}
	}
	
	/// <summary>
	/// Applies only when required leaders were given. In that case every current leader, not just
	/// the required ones, must be available. Otherwise the property is true.
	/// </summary>
	protected bool RequiredLeadersAreClearForFlight
	{
		get
		{
			bool returnValue = true;
			if(requiredLeaders != null && requiredLeaders.Count > 0)
			{
				foreach(string leaderId in Leaders)
				{
					if(!GameState.Player.IsHeroAvailable(leaderId))
					{
						returnValue = false;
					}
				}
			}
			return returnValue;
		}
	}
	
	/// <summary>
	/// The attack button is enabled when at least one hero is assigned, the required leaders are
	/// available and training wheels are off. When disabled, every widget under the button is
	/// tinted half grey.
	/// </summary>
	protected void UpdateAttackButton()
	{
		Color enabledColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		if((Leaders.Count + Troops.Count) > 0 && RequiredLeadersAreClearForFlight && !AreTrainingWheelsOn)
		{
			SelectOpponentButton.isEnabled = true;
			SubButton.isEnabled = true;
		}
		else
		{
			SelectOpponentButton.isEnabled = false;
			SubButton.isEnabled = false;
			enabledColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		}
		UIWidget[] widgets = SelectOpponentButton.gameObject.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget widget in widgets)
		{
			widget.color = enabledColor;
		}
	}
	
	/// <summary>
	/// Acts as a toggle. A hero already in a list is removed from it. A new hero goes to leaders or
	/// troops according to State, and when both are full an error is shown instead.
	/// </summary>
	public void AssignHero(string heroId, int ParentIndex, QuestHeroSelectItem item)
	{
		if(Leaders.Contains(heroId))
		{
			Leaders.Remove(heroId);
			refreshLabels();
			refreshLeaders();
		}
		else if(Troops.Contains(heroId))
		{
			Troops.Remove(heroId);
			refreshLabels();
			refreshTroops();
		}
		else
		{
			switch(State)
			{
			case STATE_NEED_GENERALS:
				Leaders.Add(heroId);
				refreshLabels();
				refreshLeaders();
				break;
			case STATE_NEED_TROOPS:
				Troops.Add(heroId);
				refreshLabels();
				refreshTroops();
				break;
			default:
				ServiceLocator.UIManager.ShowFlyupText(JB.Loc("attack_popup_squad_full_error"), FlyupTextBehavior.ERROR);
				break;
			}
		}
	}
	
	public List<EntityPersistentData> GetHeroes()
	{
		// Collects every owned hero and sorts them with Util.HeroSort. AutoFillClicked relies on
		// this order for its picks.
		List<EntityPersistentData> HeroList = new List<EntityPersistentData>();
		foreach( KeyValuePair<string, EntityPersistentData> kvp in GameState.Player.Heroes )
		{
			GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(kvp.Value.EntityTemplateId);
			HeroList.Add(kvp.Value);
		}
		
		HeroList.Sort(Util.HeroSort);
		
		return HeroList;
	}
	
	//called when a chiclet is clicked
	public void OnHeroChicletClicked(string heroID)
	{
		if(heroID == string.Empty ) return; // Don't remove empty chicklets
		RemoveHero(heroID);
	}
	
	/// <summary>
	/// Resets PvpManager.AttackUnits and AttackUnitData. For each war college, it adds a zero count
	/// for every critter in its shop, adds a critter to shopFilter once its "Locked" requirement
	/// passes for that building, sums the StorageSlots and counts the stored units per template.
	/// Each unlocked type with a positive count then adds one chiclet and one unit's HP and power.
	/// </summary>
	protected void setupWeapons()
	{
		CritterChiclets = new List<HeroChiclet>();
		//destroy all scroll panel children
		foreach(Transform child in CritterScrollPanel.GetChildList())
		{
			CritterScrollPanel.RemoveChild(child);
			UnityEngine.Object.DestroyImmediate(child.gameObject);
		}
		
		var attackUnits = new Dictionary<string, int>();
		// PvpManager gets the same dictionary instance before it is filled, so the counts added
		// below are visible to it.
		ServiceLocator.PvpManager.AttackUnits = attackUnits;
		ServiceLocator.PvpManager.AttackUnitData = new Dictionary<string, EntityPersistentData>();
		var shopFilter = new List<string>();
		
		WarColleges = GameState.Map.WarColleges;
		int storageMax = 0;
		foreach(EntityPersistentData warcollege in WarColleges)
		{
			GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(warcollege.EntityTemplateId);
			PvpCraftingComponent component = template.GetComponent<PvpCraftingComponent>();
			Dictionary<string,object> vars = new Dictionary<string, object>();
			vars["BuildingID"] = warcollege.EntityId;
			foreach(String critter in component.Shop)
			{
				if (!attackUnits.ContainsKey(critter))
				{
					attackUnits[critter] = 0;
				}
				if (!shopFilter.Contains(critter))
				{
					GameObject unitTemplateObject = ServiceLocator.EntityTemplates.getEntityTemplateByName(critter);
					ShopComponent unit = unitTemplateObject.GetComponent<ShopComponent>();
					if (unit.ShopRequirements.Check("Locked",null,vars).Success)
					{
						shopFilter.Add(critter);
					}
				}
			}
			storageMax += component.StorageSlots;
			
			foreach(EntityPersistentData storedUnit in warcollege.PvpCrafting.StoredUnits.Values)
			{
				// Stored units are counted by template id. Each stored template must already have
				// an entry from some college's shop list.
				attackUnits[storedUnit.EntityTemplateId]++;
				ServiceLocator.PvpManager.AttackUnitData[storedUnit.EntityId] = storedUnit;
			}
		}
		int numAttacks = 0;
		weaponPower = 0;
		weaponHP = 0;
		numWeaponsStored = 0;
		int i = 0;
		foreach(string critter in attackUnits.Keys)
		{
			GameObject unitTemplateObject = ServiceLocator.EntityTemplates.getEntityTemplateByName(critter);
			ShopComponent unit = unitTemplateObject.GetComponent<ShopComponent>();
			if (!shopFilter.Contains(critter))
			{
				continue;
			}
			var col = i/2;
			var row = i%2;
			var count = attackUnits[critter];
			if ( count > 0)
			{
				numWeaponsStored += 1;
				GameObject tempEPD = ServiceLocator.EntityTemplates.createEntityByName(critter);
				EntityPersistentData epd = tempEPD.GetData();
				epd.Initialize(tempEPD);
				
				Dictionary<string, Dictionary<string, float>> stats = epd.AllStats;
				// Each weapon type adds the stats of one unit, whatever its stored count. For
				// example, three stored units of one type add that unit's HP once.
				weaponHP += stats["MaxHitPoints"]["base"] * 1;
				weaponPower += (int)unitTemplateObject.GetComponent<StatisticsComponent>().GetPower(epd) * 1;
				
				// The temporary entity exists only to read its initialized stats and is destroyed
				// right after.
				UnityEngine.Object.Destroy(tempEPD);
				AddWeaponChiclet(critter);
			}
			i++;
		}
		
		WeaponCapacityLabel.text = JB.LocWithParams("attack_popup_weapons_count", Hash.Create("number",numWeaponsStored.ToString("N0"), "maximum",storageMax.ToString("N0")));
		// numWeaponsStored counts distinct types, not units. For example, storageMax 4 with 3
		// stocked types gives 1 empty slot. Zero or fewer empty slots marks the units as fully
		// staffed.
		int emptySlots = storageMax - numWeaponsStored;
		if(emptySlots > 0)
		{
			WeaponLabel.gameObject.SetActive(true);
		}
		else
		{
			AreUnitsFullyStaffed = true;
			WeaponLabel.gameObject.SetActive(false);
		}
		//store slots and empties
		i = 0;
		while(i < emptySlots)
		{
			GameObject templateGO = ServiceLocator.ResourceCache.FetchPrefabFromDisk("HeroChiclet");
			HeroChiclet chic = templateGO.GetComponent<HeroChiclet>();
			chic.LabelMode = HeroLabelMode.LevelOnly;
			chic.EmptySlotGO.SetActive(true);
			chic.EmptySlotGO.GetComponent<UISprite>().spriteName = "EmptyArmorySlot";
			CritterChiclets.Add(chic);
			templateGO.GetComponent<UIDragScrollView>().enabled = true;
			templateGO.GetComponent<UIButton>().enabled = true;
			templateGO.GetComponent<BoxCollider>().enabled = true;
			templateGO.GetComponent<UISprite>().enabled = false;
			chic.Border.gameObject.SetActive(false);
			templateGO.GetComponent<UIDragScrollView>().scrollView = CritterScrollPanel.transform.parent.gameObject.GetComponent<UIScrollView>();
			templateGO.name = i+"_critter_empty";
			CritterScrollPanel.AddChild(templateGO.transform);
			templateGO.transform.localScale = new Vector3(0.75f, 0.75f, 1);
			i++;
		}
		//all done, let the scroll controller re-calculate scrollable region
		CritterScrollPanel.Reposition();
	}
	
	/// <summary>
	/// Weapon chiclets are display only: the button and collider are disabled and only dragging
	/// stays on. The shown level is the "&lt;weapon&gt;_level" counter plus one, so counter 0 shows
	/// level 1.
	/// </summary>
	protected void AddWeaponChiclet(string weaponName)
	{
		string n = "chiclet_"+weaponName;
		GameObject templateGO = ServiceLocator.ResourceCache.FetchPrefabFromDisk("HeroChiclet");
		HeroChiclet chic = templateGO.GetComponent<HeroChiclet>();
		chic.LabelMode = HeroLabelMode.LevelOnly;
		chic.InitWithTemplate(weaponName,false,true);
		int level = (int)GameState.Player.GetCounterValue(weaponName+"_level")+1;
		chic.SetLevelLabel(level);
		CritterChiclets.Add(chic);
		templateGO.GetComponent<UIDragScrollView>().enabled = true;
		templateGO.GetComponent<UIButton>().enabled = false;
		templateGO.GetComponent<BoxCollider>().enabled = false;
		templateGO.GetComponent<UIDragScrollView>().scrollView = TroopScrollPanel.transform.parent.gameObject.GetComponent<UIScrollView>();
		templateGO.name = n;
		CritterScrollPanel.AddChild(templateGO.transform);
		templateGO.transform.localScale = new Vector3(0.75f, 0.75f, 1);
	}
	
	/// <summary>
	/// The current lists are saved as the preferred configuration on every call. The popup closes
	/// only after didShift, and the bottom HUD is restored only if it was visible at Setup and
	/// StartCombat has not cleared the flag.
	/// </summary>
	public override void Close()
	{
		ServiceLocator.PvpManager.SetPreferredAttackConfiguration(Leaders, Troops, true);
		if( !didShift )
			return;
		GameState.SuspendShieldDisplay = false;
		if( ShouldShowBottomHUD )
		{
			ServiceLocator.UIManager.TownHUD.ShowBottomHUD();
		}
		base.Close();
	}
	
	public override void Cleanup()
	{
		base.Cleanup();
	}

	//Takes a chiclet slot and fills it with a hero
	private void setHeroChiclet(int index, EntityPersistentData heroData, QuestHeroSelectItem selectedItem)
	{
		// index must be valid in both HeroChiclets and HeroChicletSlots. The chiclet registers
		// OnHeroChicletClicked by name and animates from the selector item into its slot at 0.75
		// scale.
		HeroChiclet heroChiclet = HeroChiclets[index];
		heroChiclet.gameObject.SetActive(true);
		heroChiclet.Init(heroData, true);
		heroChiclet.AddButtonCallback(this, "OnHeroChicletClicked");
		
		heroChiclet.MoveAndScale(selectedItem.HeroChiclet.gameObject, HeroChicletSlots[index].gameObject, new Vector3(0.75f, 0.75f, 0.75f));
	}

	/// <summary>
	/// True only for players with PVP training wheels, while some leader or troop slot is empty and
	/// some unassigned hero is available. For example, two empty troop slots and one idle hero
	/// block the attack, but two empty slots with no idle heroes do not.
	/// </summary>
	public bool AreTrainingWheelsOn
	{
		get
		{
			bool isOn = false;

			if( GameState.Player.HasPVPTrainingWheels )
			{
				if( Leaders.Count < leaderCapacity || Troops.Count < heroCapacity )
				{
					if( HasHeroAvailableToStaff )
					{
						isOn = true;
					}
				}
			}

			return isOn;
		}
	}

	/// <summary>
	/// Checks run in order: an empty party, training wheels, then required leaders, each with its
	/// own error. Next come resource costs and the shield prompt. This method is also passed by
	/// name as the retry callback of the out-of-resource popup.
	/// </summary>
	public void OnBattleClicked()
	{
		if( !didShift )
			return;
		if(!startedRequest)
		{
			//check for cost
			int heroCount = Leaders.Count + Troops.Count;
			if (heroCount <= 0)
			{
				ServiceLocator.UIManager.ShowFlyupText(JB.Loc("pvp_send_heroes"), FlyupTextBehavior.ERROR);
				return;
			}
			else if( AreTrainingWheelsOn )
			{
				ServiceLocator.UIManager.ShowFlyupText(JB.Loc("pvp_send_all_heroes"), FlyupTextBehavior.ERROR);
				return;
			}
			else if( !RequiredLeadersAreClearForFlight )
			{
				ServiceLocator.UIManager.ShowFlyupText(JB.Loc("attack_popup_cant_attack_leader_missing"), FlyupTextBehavior.ERROR);
				return;
			}
			// Matchmaking charges coins and food and reports both deficits together. For example,
			// cost 500 with 300 coins gives 200 coins needed. One of the two deficits may be zero
			// or negative.
			if (combatId == null && opponentId == null)
			{
				int cost = GetCost();
				int currentCoin = (int)GameState.Player.GetResourceValue("e_resource_coin");
				int coinsNeeded = cost - currentCoin;
				
				int currentFood = (int)GameState.Player.GetResourceValue("e_resource_food");
				int foodNeeded = GetFoodCost();
				int foodDiff = foodNeeded - currentFood;
				
				if(coinsNeeded > 0 || foodDiff > 0)
				{
					Dictionary<string, int> deficits = new Dictionary<string, int>();
					deficits["e_resource_coin"] = coinsNeeded;
					deficits["e_resource_food"] = foodDiff;
					ServiceLocator.UIManager.ShowOutOfResource(deficits, "pvp", "matchmaking", this, "OnBattleClicked");
					return;
				}
				else
				{
					ServiceLocator.UIManager.TownHUD.SyncHUD();
				}
			}
			else
			{
				int currentFood = (int)GameState.Player.GetResourceValue("e_resource_food");
				int foodNeeded = GetFoodCost();
				int foodDiff = foodNeeded - currentFood;
				if(foodDiff > 0)
				{
					Dictionary<string, int> deficits = new Dictionary<string, int>();
					deficits["e_resource_food"] = foodDiff;
					ServiceLocator.UIManager.ShowOutOfResource(deficits, "pvp", "matchmaking", this, "OnBattleClicked");
					return;
				}
			}
			//check for shield
			if (combatId == null && GameState.Player.ShieldTimeRemaining > 0)
			{
				PromptToClearShield();
			}
			else
			{
				startedRequest = true;
				StartCombat();
			}
		}
	}

	/// <summary>
	/// The "attack" button calls ClearShieldAndPVP by name. Cancelling leaves startedRequest false,
	/// so the player can press battle again.
	/// </summary>
	public void PromptToClearShield()
	{
		OneButtonPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<OneButtonPopup>("DefaultPopup", true);
		popup.Setup2Buttons(JB.Loc("shield_warn_title"), JB.Loc("shield_warn_body"), "cancel", "attack", this, null, "ClearShieldAndPVP");
	}

	public void ClearShieldAndPVP()
	{
		startedRequest = true;
		StartCombat();
	}

	/// <summary>
	/// The scene change plays the combat animation only in matchmaking mode. Clearing
	/// ShouldShowBottomHUD keeps Close from showing the town HUD while the scene changes. The saved
	/// preference is then updated and the request is sent according to the mode.
	/// </summary>
	public void StartCombat()
	{
		ServiceLocator.UIManager.QueueSceneChange((combatId == null && opponentId == null)); //play combat animation only for PVP attacks
		ShouldShowBottomHUD = false;
		ServiceLocator.PvpManager.SetPreferredAttackConfiguration(Leaders, Troops, true);
		int heroCount = Leaders.Count + Troops.Count;
		if(combatId != null)
		{
			if (!String.IsNullOrEmpty(RelatedQuestEntityTemplateId))
			{
				// Stores the related quest template id in session state for the node fight.
				GameState.Player.SessionState["AutoPopQuestETID"] = RelatedQuestEntityTemplateId;
			}

			killMusic = false;
			ServiceLocator.PvpManager.StartCombat(combatId, Troops, Leaders, lastPower, AreUnitsFullyStaffed);
		}
		else if(opponentId != null)
		{
			killMusic = false;
			ServiceLocator.PvpManager.RevengePlayer(opponentId, Troops, Leaders, lastPower, AreUnitsFullyStaffed);
		}
		else //npc
		{
			// Sends up to five leader ids to stats, with unused positions left as empty strings.
			string leader1 = String.Empty;
			string leader2 = String.Empty;
			string leader3 = String.Empty;
			string leader4 = String.Empty;
			string leader5 = String.Empty;
			if (Leaders.Count > 0)
				leader1 = Leaders[0];
			if (Leaders.Count > 1)
				leader2 = Leaders[1];
			if (Leaders.Count > 2)
				leader3 = Leaders[2];
			if (Leaders.Count > 3)
				leader4 = Leaders[3];
			if (Leaders.Count > 4)
				leader5 = Leaders[4];

			ServiceLocator.Stats.Count("pvp", "leader_select", leader1, leader2, leader3, leader4, leader5);

			killMusic = false;
			ServiceLocator.PvpManager.FindPvpOpponent(Troops, Leaders, AreUnitsFullyStaffed, true);
		}
	}
	
	//removes the hero from the interface
	public void RemoveHero(string heroID)
	{
		// Finds the position of the chiclet showing heroID in HeroChiclets, clears the same
		// position in selectedHeroes and hides the chiclet. selectedHeroes must be index-aligned
		// with HeroChiclets. If no chiclet matches, nothing changes.
		HeroChiclet chiclet = null;
		int i = 0;
		foreach (HeroChiclet chic in HeroChiclets)
		{
			if(chic != null && chic.heroData != null && chic.heroData.EntityId == heroID)
			{
				chiclet = chic;
				break;
			}
			++i;
		}
		if(chiclet == null)
		{
			return;
		}
		selectedHeroes[i] = null;
		chiclet.gameObject.SetActive(false);
		refreshLabels();
		for(int x = 0; x < heroCapacity; x++)
		{
			if(selectedHeroes[x] == null)
			{
				i = x;
				break;
			}
		}
	}
	
	/// <summary>
	/// True as soon as one owned hero is in neither list and is available. AreTrainingWheelsOn uses
	/// this.
	/// </summary>
	public bool HasHeroAvailableToStaff
	{
		get
		{
			foreach(KeyValuePair<string, EntityPersistentData> kvp in GameState.Player.Heroes)
			{
				string heroId = kvp.Key;
				if(!Leaders.Contains(heroId) && !Troops.Contains(heroId) && GameState.Player.IsHeroAvailable(heroId))
				{
					return true;
				}
			}
			return false;
		}
	}
	
	/// <summary>
	/// Looks up the hero's quest and, while time remains, opens a rush popup that calls
	/// OnRushQuestConfirmed by name. If the quest has already ended, it tells the player to collect
	/// it instead.
	/// </summary>
	public void RushHeroQuest(string heroID)
	{
		RushHeroId = heroID;
		EntityPersistentData heroQuestData = ServiceLocator.HeroManager.GetHeroQuestData( RushHeroId );
		GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(heroQuestData.EntityTemplateId);
		QuestComponent questComponent = template.GetComponent<QuestComponent>();
		int timeRemaining = questComponent.GetTimeRemaining(heroQuestData);
		if( timeRemaining > 0 )
		{
			ServiceLocator.Stats.Count("ui", "rush_prompt", "quest", heroQuestData.EntityTemplateId);
			RushPopup rushWindow = ServiceLocator.UIManager.OpenPopupImmediate<RushPopup>("RushPopup", true);
			rushWindow.Setup(JB.Loc("rush_quest_title"), JB.Loc("rush_quest_body"), "OK", this, "OnRushQuestConfirmed",timeRemaining, questComponent.Requirements);
		}
		else
		{
			ServiceLocator.UIManager.ShowFlyupText(JB.Loc("collect_hero_quest"));
		}
	}
	
	public void OnRushQuestConfirmed()
	{
		EntityPersistentData heroQuestData = ServiceLocator.HeroManager.GetHeroQuestData( RushHeroId );
		
		bool notEnoughMedals = false;
		
		// When the rush fails for lack of medals, the out-of-resource popup shows the "Rush"
		// consume deltas for the remaining time and retries this same method. Other failures show
		// nothing.
		if(!ServiceLocator.QuestManager.RushQuest(heroQuestData.EntityId, false, false, null, out notEnoughMedals))
		{
			if(notEnoughMedals)
			{
				GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(heroQuestData.EntityTemplateId);
				QuestComponent questComponent = template.GetComponent<QuestComponent>();
				Dictionary<string,object> vars = new Dictionary<string, object>();
				vars["timeRemaining"] = questComponent.GetTimeRemaining(heroQuestData);
				Dictionary<string,int> deltas = questComponent.Requirements.GetConsumeDeltas("Rush", vars);
				ServiceLocator.UIManager.ShowOutOfResource(deltas, "quest_rush", heroQuestData.EntityTemplateId, this, "OnRushQuestConfirmed");
				ServiceLocator.Stats.Count("ui", "rush_fail", "quest", heroQuestData.EntityTemplateId);
			}
		}
		else
		{
			ServiceLocator.Stats.Count("ui", "rush_complete", "quest", heroQuestData.EntityTemplateId);
			ServiceLocator.UIManager.ShowFlyupText(JB.Loc("collect_hero_quest"));
		}
	}
	
	/// <summary>
	/// The same flow as RushHeroQuest, using the hero's recruitment data and
	/// OnRushRecruitConfirmed.
	/// </summary>
	public void RushHeroRecruit(string heroID)
	{
		RushHeroId = heroID;
		EntityPersistentData heroRecruitData = ServiceLocator.HeroManager.GetHeroRecruitmentData( RushHeroId );
		GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(heroRecruitData.EntityTemplateId);
		RecruitmentComponent recruitmentComponent = template.GetComponent<RecruitmentComponent>();
		int timeRemaining = recruitmentComponent.GetTimeRemaining(heroRecruitData);
		if( timeRemaining > 0 )
		{
			RushPopup rushWindow = ServiceLocator.UIManager.OpenPopupImmediate<RushPopup>("RushPopup", true);
			ServiceLocator.Stats.Count("ui", "rush_prompt", "portal", heroRecruitData.EntityTemplateId);
			rushWindow.Setup(JB.Loc("rush_recruitment_title"), JB.Loc("rush_recruitment_body"), "OK", this, "OnRushRecruitConfirmed",timeRemaining, recruitmentComponent.RecruitRequirements);
		}
		else
		{
			ServiceLocator.UIManager.ShowFlyupText(JB.Loc("collect_hero_recruit"));
		}
	}
	
	public void OnRushRecruitConfirmed()
	{
		EntityPersistentData heroRecruitData = ServiceLocator.HeroManager.GetHeroRecruitmentData( RushHeroId );
		// Every failed recruit rush is handled as a shortage. The "Rush" consume deltas for the
		// remaining time are shown, with this method as the retry callback.
		if(!ServiceLocator.RecruitmentManager.RushRecruit(heroRecruitData.EntityId))
		{
			ServiceLocator.Stats.Count("ui", "rush_fail", "portal", heroRecruitData.EntityTemplateId);
			GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(heroRecruitData.EntityTemplateId);
			RecruitmentComponent recruitmentComponent = template.GetComponent<RecruitmentComponent>();
			Dictionary<string,object> vars = new Dictionary<string, object>();
			vars["timeRemaining"] = recruitmentComponent.GetTimeRemaining(heroRecruitData);
			Dictionary<string,int> deltas = recruitmentComponent.RecruitRequirements.GetConsumeDeltas("Rush", vars);
			ServiceLocator.UIManager.ShowOutOfResource(deltas, "portal_rush", heroRecruitData.EntityTemplateId, this, "OnRushRecruitConfirmed");
		}
		else
		{
			ServiceLocator.Stats.Count("ui", "rush_complete", "portal", heroRecruitData.EntityTemplateId);
			ServiceLocator.UIManager.ShowFlyupText(JB.Loc("collect_hero_recruit"));
		}
	}

	/// <summary>
	/// IHeroSelectInterface members: no entity template is tied to this selection, the shared
	/// selectedHeroes array is returned as is, and the selector shows attribute icons.
	/// </summary>
	public string CurrentEntityTemplateId()
	{
		return null;
	}

	public string[] CurrentSelectedHeroes()
	{
		return selectedHeroes;
	}

	public HeroSelectIconType GetHeroSelectIconType()
	{
		return HeroSelectIconType.Attribute;
	}

	public void OnHeroSelectClosed()
	{
	}
}
