using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The quest screen: the sidebar of available quests and campaigns, and the details of the one
/// selected with its map node; a quest not started yet is started here with the heroes picked in
/// its hero list, a running quest's hero offers the rush, and a complete quest can be claimed
/// (QuestRewardsPopup shows and grants its rewards).
/// </summary>
public class QuestDetailsPopup : PopupBehavior, IHeroSelectInterface
{
	protected const int MAX_HEROES = 3;

	public QuestSidebar Sidebar;
	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public UILabel StatusLabel;
	public GameObject ClaimButton;
	public GameObject StartButton;
	public GameObject MapNodeRoot;
	public QuestHeroSelectPopup HeroSelector;

	protected string currentQuest;
	protected string currentMission;
	protected List<string> selectedHeroes = new List<string>();

	public string CurrentQuestEntityTemplateID { get { return this.currentQuest; } }

	public bool IsCampaign { get { return this.currentMission != null; } }

	/// <summary>
	/// actionKey, when given, is the quest selected on open.
	/// </summary>
	public void Init(string actionKey = null)
	{
		this.HeroSelector.Setup(this, 0, null, true);
		this.Sidebar.Init(this, actionKey);
		ServiceLocator.UIManager.OnPopupReady(this);
	}

	public void DisplayQuest(string questTemplateId)
	{
		this.currentMission = null;
		this.currentQuest = questTemplateId;
		QuestComponent quest = ServiceLocator.EntityTemplates.getEntityTemplateByName(questTemplateId).GetComponent<QuestComponent>();
		this.TitleLabel.text = JB.Loc(questTemplateId, "Quests");
		this.DescriptionLabel.text = JB.Loc(questTemplateId + "_desc", "Quests");
		bool complete = ServiceLocator.QuestManager.IsQuestComplete(questTemplateId);
		if (complete)
		{
			this.StatusLabel.text = JB.Loc("quest_label_completed");
		}
		else if (ServiceLocator.QuestManager.IsQuestInProgress(questTemplateId))
		{
			this.StatusLabel.text = Util.FormatTime(quest.GetTimeRemaining(GameState.Player.GetQuestByEntityTemplateId(questTemplateId)), true);
		}
		else
		{
			this.StatusLabel.text = Util.FormatTime(quest.QuestDuration, true);
		}
		this.ClaimButton.SetActive(complete);
		// A quest not started yet starts with the heroes picked (a quest of combats is fought
		// instead); a running one's heroes offer the rush.
		bool started = GameState.Player.GetQuestByEntityTemplateId(questTemplateId) != null;
		bool combat = quest.QuestTasks.Requirements.Length > 0 && quest.QuestTasks.Requirements[0].Type == "CombatRequirement";
		this.selectedHeroes.Clear();
		this.StartButton.SetActive(!started && !combat);
		this.HeroSelector.gameObject.SetActive(!complete);
		if (!complete)
		{
			this.HeroSelector.Refresh();
		}
		this.MapNodeRoot.DestroyAllChildrenRIGHTNOW();
		if (quest.QuestTasks.Requirements.Length > 0)
		{
			GameObject node = ServiceLocator.ResourceCache.FetchPrefabFromDisk("QuestMapNode");
			this.MapNodeRoot.AddChild(node);
			node.GetComponent<QuestMapNode>().Init(questTemplateId, this);
			// A quest of combats is fought from its node: a tap offers the army for its combat.
			if (combat && !complete)
			{
				string combatTemplateId = quest.QuestTasks.Requirements[0].CounterName;
				EventDelegate.Add(node.AddComponent<UIButton>().onClick, () => this.OnCombatNodeClick(combatTemplateId));
			}
		}
		this.Sidebar.RefreshChildren();
	}

	public void OnCombatNodeClick(string combatTemplateId)
	{
		AttackPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<AttackPopup>("PVPChooseArmyPopupNew", true, true);
		popup.Setup(null, combatTemplateId, this.currentQuest, null);
	}

	/// <summary>
	/// A campaign shows how many of its quests are claimed.
	/// </summary>
	public void DisplayCampaign(string missionEntityTemplateId)
	{
		this.currentMission = missionEntityTemplateId;
		this.currentQuest = null;
		MissionComponent mission = ServiceLocator.EntityTemplates.getEntityTemplateByName(missionEntityTemplateId).GetComponent<MissionComponent>();
		int claimed = 0;
		foreach (string id in mission.Quests)
		{
			if (ServiceLocator.QuestManager.IsQuestClaimed(id))
			{
				claimed++;
			}
		}
		this.TitleLabel.text = JB.Loc(missionEntityTemplateId, "Quests");
		this.DescriptionLabel.text = JB.Loc(missionEntityTemplateId + "_desc", "Quests");
		this.StatusLabel.text = JB.LocWithParams("quest_progress_label", Hash.Create("first", claimed.ToString(), "second", mission.Quests.Length.ToString()));
		this.ClaimButton.SetActive(false);
		this.StartButton.SetActive(false);
		this.HeroSelector.gameObject.SetActive(false);
		this.MapNodeRoot.DestroyAllChildrenRIGHTNOW();
		this.Sidebar.RefreshChildren();
	}

	public void OnStartClick()
	{
		if (this.currentQuest != null && ServiceLocator.QuestManager.StartQuest(this.currentQuest, this.selectedHeroes))
		{
			this.DisplayQuest(this.currentQuest);
		}
	}

	// A picked hero joins the quest to start, or leaves it when picked again.
	public void AssignHero(string heroId, int index, QuestHeroSelectItem item)
	{
		if (GameState.Player.GetQuestByEntityTemplateId(this.currentQuest) != null)
		{
			return;
		}
		if (this.selectedHeroes.Contains(heroId))
		{
			this.selectedHeroes.Remove(heroId);
		}
		else if (this.CanAssignMore())
		{
			this.selectedHeroes.Add(heroId);
		}
		item.SetSelected(this.selectedHeroes.Contains(heroId));
	}

	public bool CanAssignMore()
	{
		return this.selectedHeroes.Count < MAX_HEROES;
	}

	public string[] CurrentSelectedHeroes()
	{
		return this.selectedHeroes.ToArray();
	}

	public HeroSelectIconType GetHeroSelectIconType()
	{
		return HeroSelectIconType.Attributes;
	}

	public void OnHeroSelectClosed()
	{
	}

	// A rush or a heal from the hero list changed the quest: show it anew.
	public override void OnSync()
	{
		if (this.currentQuest != null)
		{
			this.DisplayQuest(this.currentQuest);
		}
	}

	public override void OnAnotherPopupClosed()
	{
		this.OnSync();
	}

	public void OnClaimClick()
	{
		EntityPersistentData quest = this.currentQuest == null ? null : GameState.Player.GetQuestByEntityTemplateId(this.currentQuest);
		if (quest != null && ServiceLocator.QuestManager.IsQuestComplete(this.currentQuest))
		{
			// The rewards popup follows this one and grants the rewards when it is done.
			QuestComponent template = ServiceLocator.EntityTemplates.getEntityTemplateByName(this.currentQuest).GetComponent<QuestComponent>();
			QuestRewardsPopup.ShowPopup(quest.EntityId, "Success", null, null, template.Rewards == null ? new Dictionary<string, double>() : new Dictionary<string, double>(template.Rewards), null);
			this.Close();
		}
	}
}
