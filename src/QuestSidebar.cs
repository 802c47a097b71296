/*
 * Builds the quest sidebar from the available quests and picks the entry to show first. Quests
 * whose mission has a special flag are folded into one campaign entry per mission; campaignEtIds
 * records which missions already have one, so any later quest of the same mission is skipped. The
 * entries are created from a prefab, kept in items for later refresh calls, and sorted by
 * ScrollViewComparison. The chosen entry is then told to notify the parent popup, which displays
 * it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestSidebar : MonoBehaviour {

	public UIGrid ScrollPanel;
	public UIScrollView ScrollView;

	/// <summary>
	/// Set once any campaign mission has every one of its quests claimed; nothing here resets it.
	/// </summary>
	protected bool CampaignComplete;
	protected List<QuestSidebarItem> items = new List<QuestSidebarItem>();
	protected List<string> campaignEtIds = new List<string>();

	public void Init(QuestDetailsPopup parent, string entityTemplateId = null) {
		List<string> etIds = ServiceLocator.QuestManager.GetAvailableQuests();
		QuestSidebarItem visibleQuest = null;
		bool requestedFound = false;
		foreach(string etId in etIds) {
			GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(etId);
			QuestComponent quest = entityTemplate.GetComponent<QuestComponent>();
			bool campaignInit = false;
			if(!string.IsNullOrEmpty(quest.Mission)) {
				MissionComponent mission = ServiceLocator.EntityTemplates.getEntityTemplateByName(quest.Mission).GetComponent<MissionComponent>();
				if(!string.IsNullOrEmpty(mission.SpecialFlag)) {
					// A campaign whose Visible requirement fails gets no entry at all.
					if(mission.Requirements.HasRequirements("Visible") && !mission.Requirements.Check("Visible").Success) {
						continue;
					}
					if(campaignEtIds.Contains(quest.Mission)) {
						continue;
					} else {
						// The && chain stays true only if every quest is claimed, and it stays
						// true for a mission with no quests.
						bool complete = true;
						foreach(string id in mission.Quests) {
							complete = complete && ServiceLocator.QuestManager.IsQuestClaimed(id);
						}
						if(complete) CampaignComplete = true;

						campaignEtIds.Add(quest.Mission);
						campaignInit = true;
					}
				}
			}
			GameObject go = ServiceLocator.ResourceCache.FetchPrefabFromDisk("QuestSidebarItem");
			go.name = "quest_item_" + etId;
			go.GetComponent<UIDragScrollView>().scrollView = this.ScrollView;
			QuestSidebarItem item = go.GetComponent<QuestSidebarItem>();

			if(campaignInit) {
				item.InitWithMission(quest.Mission, parent);
			} else {
				item.InitWithQuest(etId, parent);
			}

			items.Add(item);
			ScrollPanel.gameObject.AddChild(go);
			go.transform.localScale = Vector3.one;
			// A later complete quest never replaces an explicitly requested one; otherwise the
			// last complete quest in list order wins.
			if(etId == entityTemplateId) {
				visibleQuest = item;
				requestedFound = true;
			} else if(!requestedFound && ServiceLocator.QuestManager.IsQuestComplete(etId)) {
				visibleQuest = item;
			}
		}

		// Items are refreshed before sorting so that their frames match the current quest state.
		RefreshChildren();
		ScrollPanel.onCustomSort = ScrollViewComparison;
		ScrollPanel.Reposition();
		// With no requested or complete quest, the first sorted child is used, or the second one
		// if the first is a locked campaign.
		if(visibleQuest == null) {
			visibleQuest = ScrollPanel.GetChild(0).gameObject.GetComponent<QuestSidebarItem>();
			if(visibleQuest.IsLocked) {
				visibleQuest = ScrollPanel.GetChild(1).gameObject.GetComponent<QuestSidebarItem>();
			}
		}
		visibleQuest.OnNotifyParent();
	}

	/// <summary>
	/// Orders campaigns first, then complete quests, then quests in progress, then non-repeat
	/// before repeat quests, and finally by template id; e.g. a complete quest sorts above one that
	/// is only in progress.
	/// </summary>
	public static int ScrollViewComparison(Transform t1, Transform t2) {
		QuestSidebarItem q1 = t1.gameObject.GetComponent<QuestSidebarItem>();
		QuestSidebarItem q2 = t2.gameObject.GetComponent<QuestSidebarItem>();
		bool q1IsComplete = ServiceLocator.QuestManager.IsQuestComplete(q1.QuestEntityTemplateId);
		bool q2IsComplete = ServiceLocator.QuestManager.IsQuestComplete(q2.QuestEntityTemplateId);
		bool q1IsInProgress = ServiceLocator.QuestManager.IsQuestInProgress(q1.QuestEntityTemplateId);
		bool q2IsInProgress = ServiceLocator.QuestManager.IsQuestInProgress(q2.QuestEntityTemplateId);

		if(q1.IsCampaign) return -1;
		if(q2.IsCampaign) return 1;

		if(q1IsComplete && !q2IsComplete) return -1;
		if(q2IsComplete && !q1IsComplete) return 1;
		if(q1IsInProgress && !q2IsInProgress) return -1;
		if(q2IsInProgress && !q1IsInProgress) return 1;

		if(q1.IsRepeat) return 1;
		if(q2.IsRepeat) return -1;

		return string.Compare(q1.QuestEntityTemplateId, q2.QuestEntityTemplateId);
	}

	/// <summary>
	/// Each item re-derives its selected and complete frames from the current quest state.
	/// </summary>
	public void RefreshChildren() {
		foreach(QuestSidebarItem item in items) {
			item.Refresh();
		}
	}

	/// <summary>
	/// Forwards the call to every item; Lighten below does the same.
	/// </summary>
	public void Darken() {
		foreach(QuestSidebarItem item in items) {
			item.Darken();
		}
	}

	public void Lighten() {
		foreach(QuestSidebarItem item in items) {
			item.Lighten();
		}
	}
}
