using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The quest screen: the sidebar of available quests and campaigns, and the details of the one
/// selected; a complete quest can be claimed here (QuestRewardsPopup shows and grants its rewards).
/// </summary>
public class QuestDetailsPopup : PopupBehavior
{
	public QuestSidebar Sidebar;
	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public UILabel StatusLabel;
	public GameObject ClaimButton;

	protected string currentQuest;
	protected string currentMission;

	public string CurrentQuestEntityTemplateID { get { return this.currentQuest; } }

	public bool IsCampaign { get { return this.currentMission != null; } }

	/// <summary>
	/// actionKey, when given, is the quest selected on open.
	/// </summary>
	public void Init(string actionKey = null)
	{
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
		this.Sidebar.RefreshChildren();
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
		this.Sidebar.RefreshChildren();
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
