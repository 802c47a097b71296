/*
 * Builds a scrollable hero picker: the popup sorts the player's heroes, sorts them into groups by
 * filter and status, and creates one row per hero in a fixed order. Each row shows a hero's
 * chiclet, name, level and icons, and routes clicks. Busy heroes get rush prompts from the popup,
 * available heroes are passed to the parent interface through NotifyParent, and heroes below the
 * filter's level open a level-up flow. The rush prompts are given confirmation method names as
 * strings, and RushHeroId carries the hero between prompt and confirmation. Refresh destroys the
 * rows and reruns Setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#region Classes
/// <summary>
/// One row of the picker; Init must run before any other method, since every method reads
/// heroEntityId or ParentPopup.
/// </summary>
public class QuestHeroSelectItem : MonoBehaviour
{
    //== Static Data ==//
    private static Dictionary<string, int> spriteToAlphaOrder;

    //== Editor Controls ==//
    public HeroChiclet HeroChiclet;
    public UILabel CharacterName;
    public UILabel LevelLabel;
    /// <summary>
    /// Shown while the row is ineligible; SetEnabled turns it on exactly when enabled is false.
    /// </summary>
    public GameObject AlphaOverlay;
    /// <summary>
    /// SetSelected activates at most one of these two overlays, picked by its useSecondarySelected
    /// argument.
    /// </summary>
    public GameObject SecondaryOverlay;
    public GameObject SelectedOverlay;
    public UISprite AttributeSprite;
    /// <summary>
    /// Filled from the end in setHeroData, so a hero with fewer labels than slots leaves the
    /// leading slots untouched.
    /// </summary>
    public UISprite[] LabelSprites;
    public UIParticleSystem HealEffect;

    public UIButton Button;
    public UILabel ButtonLabel;

    /// <summary>
    /// Copied from the template's StatisticsComponent; TryLevelUp uses it to choose which localized
    /// error to show.
    /// </summary>
    public string primaryAttribute;

    /// <summary>
    /// Stays -1 unless ShowLevelUpButton sets it; OnLevelUpClosed only auto-assigns when it is
    /// above zero.
    /// </summary>
    public int TargetLevel = -1;
    /// <summary>
    /// Position in the popup's display order; ScrollViewComparison sorts the grid by it.
    /// </summary>
    public int Index;
    
    public string heroEntityId { get; protected set; }
    /// <summary>
    /// Eligibility flag: OnClick ignores clicks while it is false and RefreshBanner shows the
    /// ineligible banner.
    /// </summary>
    public bool enabled { get; protected set; }
    public bool selected { get; protected set; }

    //== Protected Variables ==//
    protected QuestHeroSelectPopup ParentPopup;

    //== Public Methods ==//
    public void Init(string entityId, bool isEnabled, bool isSelected, bool useSecondarySelected, QuestHeroSelectPopup parent)
    {
        heroEntityId = entityId;
        // ParentPopup must be set before setHeroData, which reads ParentPopup.Parent to choose the
        // icon type.
        ParentPopup = parent;
        setHeroChiclet();
        setHeroData();
        SetEnabled(isEnabled);
        SetSelected(isSelected, useSecondarySelected);
        // Runs after SetEnabled because the banner depends on the enabled flag.
        RefreshBanner();
    }

    public void RefreshBanner()
    {
        if(enabled)
        {
            HeroChiclet.SetBanner(null);
        }
        else
        {
            HeroChiclet.SetBanner(JB.Loc("status_ineligible"), false, true);
        }
    }

    /// <summary>
    /// The button is shown even when no training point exists; it is then disabled, and TryLevelUp
    /// shows an error instead.
    /// </summary>
    public void ShowLevelUpButton(int targetLevel)
    {
        Button.gameObject.SetActive(true);
        Button.isEnabled = CanTrain();
        ButtonLabel.text = JB.Loc("button_label_levelup");
        TargetLevel = targetLevel;
    }
            
    public bool CanTrain()
    {
	    // A hero can train only when the map has a training point for it.
	    return GameState.Map.GetTrainPointForHero(heroEntityId) != null;
    }
    
	/// <summary>
	/// Checks the hero's status in a fixed priority order, so a hero that is both questing and
	/// injured gets the quest rush prompt.
	/// </summary>
	public void OnClick()
	{
        //only processes click if enabled
        if (enabled)
        {
            //check and use feature
            if (GameState.Player.IsHeroQuesting(heroEntityId))
            {
                ParentPopup.RushHeroQuest(heroEntityId);
            }
            else if (GameState.Player.IsHeroRecruiting(heroEntityId))
            {
                ParentPopup.RushHeroRecruit(heroEntityId);
            }
            else if (GameState.Player.IsHeroInjured(heroEntityId))
            {
                ParentPopup.RushHeroHeal(heroEntityId);
            }
            else if (GameState.Player.IsHeroAvailable(heroEntityId))
            {
                // A visible level-up button means the hero is below the filter's required level,
                // so the click starts levelling rather than assignment.
                if (Button.gameObject.activeSelf)
                {
                    TryLevelUp();
                }
                else
                {
                    // The sound plays only when the click should add a hero: the row is unselected
                    // and the parent is absent or has room. NotifyParent is still called in every
                    // case, so the parent decides what the click means.
                    if(!selected
                        && (ParentPopup.Parent == null
                        || ParentPopup.Parent.CanAssignMore()))
                    {
                        ServiceLocator.SoundManager.PlayClip("GM_UI_assign_hero_to_quest_anim_01");
                    }
                    ParentPopup.NotifyParent(heroEntityId, this);
                }
            }
        }
    }
    
    //this is the "done with levelup"
    public void OnLevelUpClosed(bool validToAutoStaff)
    {
        // Called back from the hero details view once levelling ends.
        EntityPersistentData heroData = GameState.Player.Heroes[heroEntityId];
        StatisticsComponent stats = ServiceLocator.EntityTemplates.getEntityTemplateByName(heroData.EntityTemplateId).GetComponent<StatisticsComponent>();

        // Auto-assigns only if the target was reached. Example: TargetLevel 5 and level now 5
        // assigns the hero; level 4 takes the else branch and refreshes.
        if(stats != null && validToAutoStaff && TargetLevel > 0 && heroData.Stats.Level >= TargetLevel)
        {
            CharacterName.text = heroData.GetNameLabel();
            LevelLabel.text = heroData.GetLevelLabel();
            if (GameState.Player.IsHeroQuesting(heroEntityId))
            {
                // Refresh rebuilds every row, this one included, so nothing on this item should be
                // used after it.
                ParentPopup.Refresh();
            }
            else if (GameState.Player.IsHeroRecruiting(heroEntityId))
            {
                ParentPopup.Refresh();
            }
            else if (GameState.Player.IsHeroInjured(heroEntityId))
            {
                ParentPopup.Refresh();
            }
            else if (GameState.Player.IsHeroAvailable(heroEntityId))
            {
                ParentPopup.NotifyParent(heroEntityId, this);
            }
        }
        else
        {
            ParentPopup.Refresh();
        }
    }

    public void TryLevelUp()
    {
        // A disabled button means CanTrain was false, so the message names the training building
        // matching the hero's primary attribute.
        if (Button.isEnabled == false)
        {
            string error = null;
            switch (primaryAttribute)
            {
                case "Intellect":
                    error = "need_house_int";
                    break;
                case "Strength":
                    error = "need_house_str";
                    break;
                case "Agility":
                    error = "need_house_agi";
                    break;
            }
            ServiceLocator.UIManager.ShowFlyupText(JB.Loc(error), FlyupTextBehavior.ERROR, "FlyupText");
        }
        else
        {
            // Passes OnLevelUpClosed as the callback, which later decides between auto-assigning
            // and refreshing.
            HeroChiclet.ShowHeroDetails(null, TargetLevel, OnLevelUpClosed);
        }

    }
    public void SetEnabled(bool enabled)
    {
        this.enabled = enabled;
        AlphaOverlay.SetActive(!enabled);
    }
    
    /// <summary>
    /// The secondary overlay marks heroes the parent already holds that are also free to assign.
    /// </summary>
    public void SetSelected(bool selected, bool useSecondarySelected = false)
    {
        this.selected = selected;
        if (useSecondarySelected)
        {
            SelectedOverlay.SetActive(false);
            SecondaryOverlay.SetActive(selected);
        }
        else
        {
            SelectedOverlay.SetActive(selected);
            SecondaryOverlay.SetActive(false);
        }
    }

    //== Button Events ==//
    public void ToggleSelected()
    {
        // Always toggles with the primary overlay, whatever overlay Init chose.
        SetSelected(!selected);
    }

    //== Shared Control Setup ==//
	protected void setHeroChiclet()
	{
        HeroChiclet.Init(GameState.Player.Heroes[heroEntityId]);
	}
	
	protected void setHeroData()
	{
        EntityPersistentData heroData = GameState.Player.Heroes[heroEntityId];
	    StatisticsComponent stats = ServiceLocator.EntityTemplates.getEntityTemplateByName(heroData.EntityTemplateId).GetComponent<StatisticsComponent>();
		// Without a StatisticsComponent the name, level and icons keep the prefab's values.
		if(stats == null) return;
        CharacterName.text = heroData.GetNameLabel();
		LevelLabel.text = heroData.GetLevelLabel();
        primaryAttribute = stats.PrimaryAttribute;

        //set up the attribute and label icons
        var iconType = ParentPopup.Parent.GetHeroSelectIconType();
        switch (iconType)
        {
            case HeroSelectIconType.Attributes:
                // Example: a Strength hero gets the sprite "IconAttributeStrength@sprite".
                AttributeSprite.spriteName = "Icon" + "Attribute" + stats.PrimaryAttribute + "@sprite";
                AttributeSprite.gameObject.SetActive(true);
                break;
            case HeroSelectIconType.Labels:
                // Right-aligns the labels: with 3 slots and 2 labels, slots 1 and 2 are filled and
                // slot 0 is left as it was.
                int index = LabelSprites.Length - stats.Labels.Count;
                for (int i = 0; i < stats.Labels.Count; i++)
                {
                    LabelSprites[index].spriteName = StatisticsComponent.mapLabelToIcon(stats.Labels[i]);
                    LabelSprites[index].gameObject.SetActive(true);
                    index++;
                }
                break;
        }
	}
}

/// <summary>
/// Hero picker opened by an IHeroSelectInterface; it reports picks back through AssignHero with the
/// parent's slot index.
/// </summary>
public class QuestHeroSelectPopup : PopupBehavior
{
    //== Editor Controls ==//
    public UIGrid ScrollPanel;
    
    //== Public Variables ==//
    public IHeroSelectInterface Parent;
    /// <summary>
    /// Read by GetHeroes to choose between the two sort comparers.
    /// </summary>
    public bool ReverseSort { get; set; }
    //== Private Variables
    public List<QuestHeroSelectItem> heroEntries;
    /// <summary>
    /// Setup only overwrites this when given a HeroRequirement, so a null or other filter keeps the
    /// earlier value.
    /// </summary>
    protected Requirement Filter;
    protected int ParentIndex;
    protected bool IsSubPopup;
    /// <summary>
    /// Carries the hero from a RushHero call to the matching confirmation callback, which is
    /// invoked later by name.
    /// </summary>
    protected string RushHeroId;

    //== Public Methods ==//
    public void Setup(IHeroSelectInterface parent, int index, Requirement filter, bool subPopup = false)
    {
        UseStandardAnimations = false;
        AdjustUnderlay = false;
        RefocusOnBuilding = false;
        Parent = parent;
        ParentIndex = index;
        IsSubPopup = subPopup;
        if (filter != null && filter.Type == "HeroRequirement")
        {
            Filter = filter;
        }
        // A fresh list on every Setup; Refresh has already destroyed the old rows.
        heroEntries = new List<QuestHeroSelectItem>();
        SetupScrollView();
        // Sub-popups skip popup-ready registration and the slide sound; Close still plays SlideIn
        // for every kind.
        if (!IsSubPopup)
        {
            ServiceLocator.UIManager.OnPopupReady(this);
            ServiceLocator.SoundManager.SlideOut();
        }
    }

    public override void OnSync()
    {
        // Hero status may have changed, so each tracked row redraws its eligibility banner.
        foreach(QuestHeroSelectItem item in heroEntries)
        {
            item.RefreshBanner();
        }

        // Sync reaches the parent only when this picker is the top popup.
        if (ServiceLocator.UIManager.CurrentPopup == this)
        {
            (Parent as PopupBehavior).OnSync();
        }
    }

    public void Refresh()
    {
        foreach (Transform child in ScrollPanel.GetChildList())
        {
            ScrollPanel.RemoveChild(child);
            // Destroy would only take effect at the end of the frame, leaving old rows in the grid
            // while Setup adds and repositions new ones.
            DestroyImmediate(child.gameObject);
        }
        Setup(Parent, ParentIndex, Filter, IsSubPopup);
    }

    // this is the primary function for callback of the parent popup
    public void NotifyParent(string heroID, QuestHeroSelectItem selectedItem)
    {
        // Hands the parent its own slot index so it knows which slot the hero fills.
        Parent.AssignHero(heroID, ParentIndex, selectedItem);
    }

    //== Hero Training ==//
    public void RushHeroQuest(string heroID)
    {
        RushHeroId = heroID;
        EntityPersistentData quest = ServiceLocator.HeroManager.GetHeroQuestData(RushHeroId);
        GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(quest.EntityTemplateId);
        QuestComponent questComponent = template.GetComponent<QuestComponent>();
        int durationRemaining = questComponent.GetTimeRemaining(quest);
        // Zero or less means the quest is done, so the player is told to collect rather than
        // offered a rush.
        if (durationRemaining > 0)
        {
            ServiceLocator.Stats.Count("ui", "rush_prompt", 
                "quest", quest.EntityTemplateId);
            RushPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<RushPopup>("RushPopup");
            // The confirmation is passed by method name; OnRushQuestConfirmed relies on RushHeroId
            // set above.
            popup.Setup(JB.Loc("rush_quest_title"), JB.Loc("rush_quest_body"), "OK", this, "OnRushQuestConfirmed", durationRemaining,
                questComponent.Requirements);
        }
        else
        {
            ServiceLocator.UIManager.ShowFlyupText(JB.Loc("collect_hero_quest"), FlyupTextBehavior.DEFAULT);
        }

    }

    public void OnRushQuestConfirmed()
    {
        EntityPersistentData quest = ServiceLocator.HeroManager.GetHeroQuestData(RushHeroId);
        bool lacksResources = false;
        // A failure without lacksResources set shows nothing to the player.
        if (!ServiceLocator.QuestManager.RushQuest(quest.EntityId, false, false, null, out lacksResources))
        {
            if (lacksResources)
            {
                GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(quest.EntityTemplateId);
                QuestComponent questComponent = template.GetComponent<QuestComponent>();

                Dictionary<string, object> durationDictionary = new Dictionary<string, object>();
                durationDictionary["timeRemaining"] = questComponent.GetTimeRemaining(quest);

                // The shortage is the quest's "Rush" consume cost for the remaining time, passed
                // in under the "timeRemaining" key.
                Dictionary<string, int> shortage = questComponent.Requirements.GetConsumeDeltas("Rush", durationDictionary);

                // Passes this method's own name as the callback, so the out-of-resource flow can
                // retry the rush.
                ServiceLocator.UIManager.ShowOutOfResource(shortage, "quest_rush", quest.EntityTemplateId, this, "OnRushQuestConfirmed");
                ServiceLocator.Stats.Count("ui", "rush_fail",
                    "quest", quest.EntityTemplateId);
            }
        }
        else
        {
            ServiceLocator.Stats.Count("ui", "rush_complete",
                "quest", quest.EntityTemplateId);
            ServiceLocator.UIManager.ShowFlyupText(JB.Loc("collect_hero_quest"), FlyupTextBehavior.DEFAULT);
        }
    }

    public void RushHeroRecruit(string heroID)
    {
        RushHeroId = heroID;
        EntityPersistentData recruit = ServiceLocator.HeroManager.GetHeroRecruitmentData(RushHeroId);
        GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(recruit.EntityTemplateId);
        RecruitmentComponent recruitComponent = template.GetComponent<RecruitmentComponent>();
        int durationRemaining = recruitComponent.GetTimeRemaining(recruit);
        if (durationRemaining > 0)
        {
            RushPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<RushPopup>("RushPopup");
            ServiceLocator.Stats.Count("ui", "rush_prompt",
                "portal", recruit.EntityTemplateId);
            popup.Setup(JB.Loc("rush_recruitment_title"), JB.Loc("rush_recruitment_body"), "OK", this, "OnRushRecruitConfirmed", durationRemaining,
                recruitComponent.RecruitRequirements);
        }
        else
        {
            ServiceLocator.UIManager.ShowFlyupText(JB.Loc("collect_hero_recruit"), FlyupTextBehavior.DEFAULT);
        }
    }

    public void OnRushRecruitConfirmed()
    {
        EntityPersistentData recruit = ServiceLocator.HeroManager.GetHeroRecruitmentData(RushHeroId);
        // Every failure here is treated as a resource shortage.
        if (!ServiceLocator.RecruitmentManager.RushRecruit(recruit.EntityId))
        {
            ServiceLocator.Stats.Count("ui", "rush_fail",
                "portal", recruit.EntityTemplateId);
            GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(recruit.EntityTemplateId);
            RecruitmentComponent recruitComponent = template.GetComponent<RecruitmentComponent>();
            Dictionary<string, object> timeDictionary = new Dictionary<string, object>();
            timeDictionary["timeRemaining"] = recruitComponent.GetTimeRemaining(recruit);

            Dictionary<string, int> shortage = recruitComponent.RecruitRequirements.GetConsumeDeltas("Rush", timeDictionary);

            ServiceLocator.UIManager.ShowOutOfResource(shortage, "portal_rush", recruit.EntityTemplateId, this, "OnRushRecruitConfirmed");
        }
        else
        {
            ServiceLocator.Stats.Count("ui", "rush_complete",
                "portal", recruit.EntityTemplateId);
            ServiceLocator.UIManager.ShowFlyupText(JB.Loc("collect_hero_recruit"), FlyupTextBehavior.DEFAULT);
        }
    }

    public void RushHeroHeal(string heroID)
    {
        RushHeroId = heroID;
        // With no hospital record for the hero, the first hospital fixture found in the map's
        // enumeration is used, only for its template and heal requirements.
        EntityPersistentData injury = ServiceLocator.HeroManager.GetHeroHospitalData(RushHeroId);
        bool hasInjuryRef = injury != null;
        if (!hasInjuryRef)
        {
            foreach (EntityPersistentData fixture in GameState.Map.Fixtures.Values)
            {
                if (fixture.Hospital != null)
                {
                    injury = fixture;
                    break;
                }
            }
        }

        if (injury == null)
        {
            ServiceLocator.UIManager.ShowFlyupText(JB.Loc("error_need_hospital"), FlyupTextBehavior.DEFAULT);
            return;
        }
        
        GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(injury.EntityTemplateId);
        HospitalComponent hospitalComponent = template.GetComponent<HospitalComponent>();

        EntityPersistentData hero = GameState.Player.Heroes[RushHeroId];
        // With a hospital record the time comes from the hospital; otherwise it is the hero's
        // whole InjuryDuration.
        int duration = hasInjuryRef ? hospitalComponent.GetTimeRemaining(injury, hero) : (int)hero.Stats.InjuryDuration;

        if (duration > 0)
        {
            RushPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<RushPopup>("RushPopup");
            popup.Setup(JB.Loc("rush_heal_title"), JB.Loc("rush_heal_body"), "OK", this, "OnRushHealConfirmed", duration, hospitalComponent.HealRequirements);
        }
        else
        {
            // A healed hero with no time left is assigned straight away.
            NotifyParent(heroID, GetHeroSelectItem(heroID));
        }
    }

    public void OnRushHealConfirmed()
    {
        EntityPersistentData injury = ServiceLocator.HeroManager.GetHeroHospitalData(RushHeroId);
        // The overload is chosen by whether the hero has a hospital record, matching RushHeroHeal.
        bool success = injury != null ? ServiceLocator.HospitalManager.RushPatient(RushHeroId, injury.EntityId) : ServiceLocator.HospitalManager.RushPatient(RushHeroId);
        if (!success)
        {
            int duration = 0;
            EntityPersistentData hero = GameState.Player.Heroes[RushHeroId];
            if (injury != null)
            {
                GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(injury.EntityTemplateId);
                HospitalComponent hospitalComponent = template.GetComponent<HospitalComponent>();
                duration = hospitalComponent.GetTimeRemaining(injury, hero);
            }
            else
            {
                duration = (int)hero.Stats.InjuryDuration;
            }

            Dictionary<string, int> shortages = new Dictionary<string, int>();
            // The shortage is stated as the premium currency cost of the remaining seconds,
            // recomputed the same way as in RushHeroHeal.
            shortages["e_resource_premium"] = ServiceLocator.PremiumCurrencyManager.GetGemCostForResource("e_resource_time_seconds", duration);
            ServiceLocator.UIManager.ShowOutOfResource(shortages, "rush_heal", "rush_heal", this, "OnRushHealConfirmed");
        }
        else
        {
            QuestHeroSelectItem item = GetHeroSelectItem(RushHeroId);
            item.HealEffect.Play();
            // The short delay lets the heal effect start before the banner clears and the parent
            // gets the hero.
            this.SetTimeout(0.2f, () =>
            {
                item.HeroChiclet.SetBanner(null);
                NotifyParent(RushHeroId, item);
            });
        }
    }
    //== Hero Selection ==//
    public void ToggleHeroSelect(string heroID)
    {
        QuestHeroSelectItem item = GetHeroSelectItem(heroID);
        item.ToggleSelected();
    }

    /// <summary>
    /// Linear search over the eligible rows; returns null when no row matches.
    /// </summary>
    public QuestHeroSelectItem GetHeroSelectItem(string heroID)
    {
        foreach (QuestHeroSelectItem heroEntry in heroEntries)
        {
            if (heroEntry.heroEntityId == heroID)
            {
                return heroEntry;
            }
        }
        return null;
    }
    
    public List<QuestHeroSelectItem> GetHeroSelectItems()
    {
        return heroEntries;
    }

    //== Shared Data Accessors ==//
    public List<EntityPersistentData> GetHeroes()
    {
        // Collects every hero the player owns and sorts them with one of two comparers.
        List<EntityPersistentData> heroList = new List<EntityPersistentData>();
        foreach (var cur in GameState.Player.Heroes)
        {
            GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(cur.Value.EntityTemplateId);
            heroList.Add(cur.Value);
        }

        if (ReverseSort)
        {
            heroList.Sort(Util.HeroSortReverse);
        }
        else
        {
            heroList.Sort(Util.HeroSort);
        }

        return heroList;
    }
    
    //== Setup ==//
    //Setup the GameObjects to go inside the ScrollView
    protected void SetupScrollView()
    {
        // Heroes are sorted into these groups so the display order can place them group by group.
        List<string> availableHeroes = new List<string>();
        List<string> questingHeroes = new List<string>();
        List<string> injuredHeroes = new List<string>();
        List<string> ineligibleHeroes = new List<string>();
        List<string> selectedHeroes = new List<string>();

        List<EntityPersistentData> heroEntities = GetHeroes();
        foreach (EntityPersistentData entry in heroEntities)
        {
            string entityid = entry.EntityId;
            Dictionary<string, object> debugFilter = new Dictionary<string, object>();
            debugFilter["HeroID"] = entityid;

            // No filter makes every hero eligible; ineligible heroes skip the status checks.
            bool isEligible = Filter == null || HeroRequirement.CheckStringValue(Filter, debugFilter);
            if (!isEligible)
            {
                ineligibleHeroes.Add(entityid);
                continue;
            }
            if (GameState.Player.IsHeroInjured(entityid))
            {
                injuredHeroes.Add(entityid);
            }
            else if (!GameState.Player.IsHeroAvailable(entityid))
            {
                questingHeroes.Add(entityid);
            }
            else if (Parent.CurrentSelectedHeroes().Contains(entityid))
            {
                selectedHeroes.Add(entityid);
            }
            else
            {
                availableHeroes.Add(entityid);
            }
        }
        //ordering 
        List<string> heroOrder = availableHeroes.Concat(selectedHeroes).Concat(questingHeroes).Concat(injuredHeroes).Concat(ineligibleHeroes).ToList();

        int index = 0;
        foreach (string item in heroOrder)
        {
            // Rows count as selected if the parent holds them, but only the available selected
            // group uses the secondary overlay.
            AddHero(item, !ineligibleHeroes.Contains(item), Parent.CurrentSelectedHeroes().Contains(item), selectedHeroes.Contains(item), index);
            index++;
        }
        // The custom sort orders rows by the Index set in AddHero, so Reposition keeps the group
        // order.
        ScrollPanel.cellHeight = 91f;
        ScrollPanel.onCustomSort = ScrollViewComparison;
        ScrollPanel.Reposition();
    }

    public void AddHero(string heroId, bool isEligible, bool isSelected, bool useSecondarySelected, int index)
    {
        GameObject HeroEntry = ServiceLocator.ResourceCache.FetchPrefabFromDisk("QuestHeroSelectItem");
        QuestHeroSelectItem item = HeroEntry.GetComponent<QuestHeroSelectItem>();

        //initialize the draggable scrollview    
        HeroEntry.GetComponent<UIDragScrollView>().scrollView = ScrollPanel.transform.parent.gameObject.GetComponent<UIScrollView>();

        //initialize the entry variables
        item.Init(heroId, isEligible, isSelected, useSecondarySelected, this);
        item.Index = index;
        HeroEntry.name = "QuestHero_" + GameState.Player.Heroes[heroId].EntityTemplateId;

        //parent the instantiated entry under the scroll panel, but fix up the transforms
        ScrollPanel.gameObject.AddChild(HeroEntry);
        HeroEntry.transform.localScale = Vector3.one;
        HeroEntry.transform.localPosition = Vector3.zero;
        
        // Ineligible rows are shown but not tracked, so they are left out of OnSync and
        // GetHeroSelectItem.
        if (isEligible)
        {
            //queue up the instantiation into the parent
            heroEntries.Add(item);

            //If they are below the required level, show the level up button
            if (IsHeroBelowRequiredLevel(heroId))
            {
                // The filter's value is taken as the target level.
                item.ShowLevelUpButton((int)Filter.Value);
                // The button gets the scroll view too, so drags that start on it still scroll.
                item.Button.gameObject.GetComponent<UIDragScrollView>().scrollView = ScrollPanel.transform.parent.gameObject.GetComponent<UIScrollView>();
            }
        }
    }

    //== Compare Function ==//
    public static int ScrollViewComparison(Transform t1, Transform t2)
    {
        // Never returns 0; equal indexes return 1.
        if (t1.gameObject.GetComponent<QuestHeroSelectItem>().Index < t2.gameObject.GetComponent<QuestHeroSelectItem>().Index)
        {
            return -1;
        }
        return 1;
    }

    public void SetIndex(int index)
    {
        ParentIndex = index;
    }

    /// <summary>
    /// True when a HeroRequirement filter has a CheckType and the hero fails its CheckValue test.
    /// SetupScrollView's eligibility check uses CheckStringValue instead, so an eligible hero can
    /// still fail this.
    /// </summary>
    public bool IsHeroBelowRequiredLevel(string heroId)
    {
        Dictionary<string, object> debugFilter = new Dictionary<string, object>();
        debugFilter["HeroID"] = heroId;
        return Filter != null && !string.IsNullOrEmpty(Filter.CheckType) && !HeroRequirement.CheckValue(Filter, debugFilter);
    }

    public override void Close()
    {
        ServiceLocator.SoundManager.SlideIn();
        // The parent is told before the base close runs.
        this.Parent.OnHeroSelectClosed();
        base.Close();
    }

    public override void Cleanup()
    {
        // Removes all rows from the grid before the base cleanup.
        ScrollPanel.gameObject.DestroyAllChildren();
        base.Cleanup();
    }
}
#endregion;
