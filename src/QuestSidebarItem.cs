/*
 * One sidebar entry, set up either for a single quest through InitWithQuest or for a campaign
 * mission through InitWithMission. Which id is set decides IsCampaign, and that flag switches off
 * the timer and selection handling for campaigns. The shared Init loads the icon and resets the
 * timer widgets. Update, run by Unity each frame and also called directly, drives the countdown
 * bars of a started quest. Refresh and OnNotifyParent choose which frame is lit, and
 * OnNotifyParent also asks the parent popup to display the entry.
 */
using UnityEngine;

public class QuestSidebarItem : MonoBehaviour {
	public UISprite DefaultSprite;
	public UISprite SelectedSprite;
	public UISprite CompleteSelectedSprite;
	public UIButton DefaultButton;
	public GameObject IconFrame;
	public GameObject SelectedFrame;
	public GameObject CompleteFrame;
	public GameObject CompleteSelectedFrame;
	public UILabel CompleteLabel;
	public UILabel TimerLabel;
	public UILabel CampaignLabel;
	public UILabel MissionLabel;
	public UIProgressBar TimerBar;
	public UIProgressBar LargeTimerBar;
	protected string questTemplateId;
	protected string missionTemplateId;
	protected bool isRepeat;
	/// <summary>
	/// The byte RGB values are divided by 255 to give 0 to 1 floats, e.g. 82/255 is about 0.32;
	/// SIDEQUEST, MAINQUEST and REPEATQUEST share the same values.
	/// </summary>
	protected Color CAMPAIGN = new Color(82 / 255.0f, 27 / 255.0f, 6 / 255.0f);
	protected Color SIDEQUEST = new Color(41 / 255.0f, 75 / 255.0f, 104 / 255.0f);
	protected Color MAINQUEST = new Color(41 / 255.0f, 75 / 255.0f, 104 / 255.0f);
	protected Color TASK = new Color(80 / 255.0f, 70 / 255.0f, 89 / 255.0f);
	protected Color REPEATQUEST = new Color(41 / 255.0f, 75 / 255.0f, 104 / 255.0f);
	protected QuestDetailsPopup parent;
	protected GameObject Icon;

	/// <summary>
	/// The quest category picks the color, an empty or unknown category falls back to SIDEQUEST,
	/// and only QuestRepeat marks the item as a repeat.
	/// </summary>
	public void InitWithQuest(string entityTemplateId, QuestDetailsPopup parent) {
		questTemplateId = entityTemplateId;
		CompleteLabel.EnableButtonStateColoration = false;
		TimerLabel.EnableButtonStateColoration = false;
		MissionLabel.EnableButtonStateColoration = false;
		GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(entityTemplateId);
		QuestComponent quest = entityTemplate.GetComponent<QuestComponent>();
		if(!string.IsNullOrEmpty(quest.QuestCategory)) {
			string category = quest.QuestCategory;
			switch (category) {
				case "QuestMain":
					setColor(MAINQUEST);
					break;
				case "QuestTask":
					setColor(TASK);
					break;
				case "QuestSide":
					setColor(SIDEQUEST);
					break;
				case "QuestRepeat":
					isRepeat = true;
					setColor(REPEATQUEST);
					break;
				default:
					setColor(SIDEQUEST);
					break;
			}
		} else {
			setColor(SIDEQUEST);
		}

		if(string.IsNullOrEmpty(quest.Mission)) {
			MissionLabel.text = string.Empty;
		} else {
			MissionComponent mission = ServiceLocator.EntityTemplates.getEntityTemplateByName(quest.Mission).GetComponent<MissionComponent>();
			int index = -1;
			// Finds this quest's position in its mission, shown 1-based, e.g. the third of five
			// quests shows "3/5"; if the quest is not found, the label is left empty.
			for(int i = 0; i < mission.Quests.Length; i++) {
				if(mission.Quests[i] == entityTemplateId) {
					index = i;
					break;
				}
			}

			if(index >= 0) {
				MissionLabel.text = (index + 1) + "/" + mission.Quests.Length;
			} else {
				MissionLabel.text = string.Empty;
			}
		}

		// Init ends by zeroing both bars, so this second Update restores the real progress, and
		// the syncs snap the bars to it without animating.
		Init(entityTemplateId, parent);
		Update();
		LargeTimerBar.SyncDisplayValue();
		TimerBar.SyncDisplayValue();
	}

	/// <summary>
	/// Setting missionTemplateId makes IsCampaign true, while questTemplateId stays null.
	/// </summary>
	public void InitWithMission(string entityTemplateId, QuestDetailsPopup parent) {
		missionTemplateId = entityTemplateId;
		CompleteLabel.EnableButtonStateColoration = false;
		CampaignLabel.EnableButtonStateColoration = false;
		TimerLabel.EnableButtonStateColoration = false;
		MissionLabel.text = string.Empty;
		setColor(CAMPAIGN);
		Init(entityTemplateId, parent);
		CampaignLabel.gameObject.SetActive(true);
		CampaignLabel.text = JB.Loc("quest_campaign_label");
	}

	protected void Init(string entityTemplateId, QuestDetailsPopup parent) {
		this.parent = parent;
		TimerLabel.text = string.Empty;
		TimerBar.gameObject.SetActive(false);
		LargeTimerBar.gameObject.SetActive(false);
		MissionLabel.gameObject.SetActive(true);
		GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(entityTemplateId);
		AssetComponent asset = entityTemplate.GetComponent<AssetComponent>();
		// The icon loads asynchronously; the null checks skip it if the item has been destroyed
		// before the load finishes, otherwise it fades in over 0.3 seconds.
		ServiceLocator.ResourceCache.Create(asset.Icon, IconFrame, delegate (GameObject go) {
			if(go != null && IconFrame != null) {
				IconFrame.gameObject.AddChild(go);
				go.transform.localPosition = new Vector3(0f, 2f, 0f);
				go.transform.localScale = Vector3.one;
				go.GetComponent<UIWidget>().depth = 16;
				TweenAlpha a = go.AddComponent<TweenAlpha>();
				a.from = 0f;
				a.to = 1f;
				a.duration = 0.3f;
				a.PlayForward();
				Icon = go;
			}
		}, false);
		// Update runs before the bars are zeroed; for campaigns it returns at once.
		Update();
		TimerBar.value = 0f;
		LargeTimerBar.value = 0f;
		TimerBar.SyncDisplayValue();
		LargeTimerBar.SyncDisplayValue();
	}

	public string QuestEntityTemplateId {
		get {
			return questTemplateId;
		}
	}

	public string MissionEntityTemplateId {
		get {
			return missionTemplateId;
		}
	}

	public bool IsCampaign {
		get {
			return MissionEntityTemplateId != null;
		}
	}

	public bool IsRepeat {
		get {
			return isRepeat;
		}
	}

	/// <summary>
	/// True only for a campaign whose mission has a Locked requirement that currently fails.
	/// </summary>
	public bool IsLocked {
		get {
			if(!IsCampaign) {
				return false;
			}
			GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(MissionEntityTemplateId);
			MissionComponent mission = entityTemplate.GetComponent<MissionComponent>();
			if(!mission.Requirements.HasRequirements("Locked")) {
				return false;
			}
			return !mission.Requirements.Check("Locked").Success;
		}
	}

	public void Update() {
		if(IsCampaign) {
			return;
		}
		EntityPersistentData pData = GameState.Player.GetQuestByEntityTemplateId(questTemplateId);
		// The timer runs only for quests that have started; a start time of 0 means not started.
		if(pData != null && pData.Quest.StartTime > 0) {
			GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(questTemplateId);
			QuestComponent quest = entityTemplate.GetComponent<QuestComponent>();
			double endTime = pData.Quest.StartTime + quest.QuestDuration;
			// Times are in seconds, with server milliseconds divided by 1000, e.g. start 1000,
			// duration 600, now 1300 gives 300 left and a bar of 1 - 300/600 = 0.5.
			double time = endTime - ServiceLocator.time.projectedServerTimeInMilliseconds / 1000d;
			// Once time runs out, the bars are hidden, the mission label returns and the frames
			// are refreshed.
			if(time <= 0d) {
				TimerLabel.text = string.Empty;
				TimerBar.gameObject.SetActive(false);
				LargeTimerBar.gameObject.SetActive(false);
				MissionLabel.gameObject.SetActive(true);
				Refresh();
			} else {
				// The selected entry uses the large bar, and others use the small one.
				if(SelectedFrame.gameObject.activeSelf) {
					if(!LargeTimerBar.gameObject.activeSelf) {
						LargeTimerBar.gameObject.SetActive(true);
					}
					TimerLabel.text = Util.FormatTime(time, true);
					LargeTimerBar.value = 1f - (float)time / quest.QuestDuration;
					MissionLabel.gameObject.SetActive(false);
				} else {
					if(!TimerBar.gameObject.activeSelf) {
						TimerBar.gameObject.SetActive(true);
					}
					TimerLabel.text = Util.FormatTime(time, true);
					TimerBar.value = 1f - (float)time / quest.QuestDuration;
					MissionLabel.gameObject.SetActive(false);
				}
			}
		}
	}

	public void Darken() {
	}

	public void Lighten() {
	}

	/// <summary>
	/// Giving every button state the same color keeps hover and press from changing the tint.
	/// </summary>
	protected void setColor(Color color) {
		DefaultSprite.color = color;
		SelectedSprite.color = color;
		DefaultButton.defaultColor = color;
		DefaultButton.hover = color;
		DefaultButton.pressed = color;
		CompleteSelectedSprite.color = color;
		MissionLabel.color = Color.white;
	}

	/// <summary>
	/// Clears every frame and then lights at most one: complete and selected, selected, or
	/// complete; campaign entries stay cleared.
	/// </summary>
	public void Refresh() {
		SelectedFrame.SetActive(false);
		CompleteFrame.SetActive(false);
		CompleteSelectedFrame.SetActive(false);
		CompleteLabel.text = string.Empty;
		if(IsCampaign) {
			return;
		} else if(questTemplateId == parent.CurrentQuestEntityTemplateID) {
			if(ServiceLocator.QuestManager.IsQuestComplete(questTemplateId)) {
				CompleteSelectedFrame.SetActive(true);
				CompleteLabel.text = JB.Loc("quest_label_completed");
			} else {
				SelectedFrame.SetActive(true);
			}
		} else if(ServiceLocator.QuestManager.IsQuestComplete(questTemplateId)) {
			CompleteFrame.SetActive(true);
			CompleteLabel.text = JB.Loc("quest_label_completed");
		}
	}

	public void OnNotifyParent() {
		SelectedFrame.SetActive(false);
		CompleteFrame.SetActive(false);
		CompleteSelectedFrame.SetActive(false);
		CompleteLabel.text = string.Empty;
		if(IsCampaign) {
			GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(MissionEntityTemplateId);
			MissionComponent mission = entityTemplate.GetComponent<MissionComponent>();
			// This is the inverse of IsLocked: a locked campaign shows its locked message as error
			// text and is not displayed or selected.
			if(!mission.Requirements.HasRequirements("Locked") || mission.Requirements.Check("Locked").Success) {
				parent.DisplayCampaign(MissionEntityTemplateId);
				SelectedFrame.SetActive(true);
			} else {
				ServiceLocator.UIManager.ShowFlyupText(mission.Requirements.GetLocalizedMessage("Locked"), FlyupTextBehavior.ERROR);
			}
		} else {
			parent.DisplayQuest(questTemplateId);
			if(ServiceLocator.QuestManager.IsQuestComplete(questTemplateId)) {
				CompleteSelectedFrame.SetActive(true);
				CompleteLabel.text = JB.Loc("quest_label_completed");
			} else {
				SelectedFrame.SetActive(true);
			}
		}
		// Runs after the parent has been updated and the frames have been set.
		ServiceLocator.UIHookManager.PumpScriptedUI();
	}
}
