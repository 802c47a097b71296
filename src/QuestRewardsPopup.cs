/*
 * Shows the result of a finished quest and reveals its rewards one after another. ShowPopup queues
 * either the rewards or the defeat prefab, both driven by this class, and then calls Init. Init
 * fills the result label, merges the rolled amounts into the grant dictionaries, loads the reward
 * icons and queues each reveal on displayPump. OnOpen starts that reveal sequence, and Close stops
 * it. Init must run before OnOpen or Close, because those use the pump that Init creates. Rewards
 * are only claimed in Cleanup, after the popup has closed.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestRewardsPopup : PopupBehavior {

	/// <summary>
	/// Init overwrites this value; it is read later to suppress mission rewards on "Fail".
	/// </summary>
	private string SuccessLevel = "Success";
	public GameObject DoneButton;
	public UILabel FailLabel;
	public UILabel SuccessLabel;
	public UILabel GreatLabel;
	public UILabel CritLabel;
	public UILabel InfluenceLabel;
	public GameObject InfluenceRoot;
	public GameObject[] RewardSlots;
	public UILabel[] RewardLabels;
	public GameObject[] RewardGearNotifs;
	public GameObject MissionReward;
	public UILabel MissionRewardLabel;
	public GameObject MissionRewardGearNotif;

	protected string QuestId;
	private bool canInteract;
	/// <summary>
	/// Created in Init, started in OnOpen and destroyed in Close, so it holds the whole reveal
	/// sequence for one showing.
	/// </summary>
	protected PumpQueue displayPump;
	
	public void Init(string entityId, string successLevel, Dictionary<string, int> rolls, Dictionary<string,int> missionRolls, Dictionary<string, double> grants, Dictionary<string, double> missionGrants) {
		RefocusOnBuilding = false;
		QuestId = entityId;
		// All four result labels are blanked first, so a successLevel that matches no case below
		// leaves every label empty.
		FailLabel.text = string.Empty;
		GreatLabel.text = string.Empty;
		CritLabel.text = string.Empty;
		SuccessLabel.text = string.Empty;
		if(successLevel == "Fail")
			ServiceLocator.SoundManager.PlayClip("streak_rewards_fail_evil_laugh_01");
		else
			ServiceLocator.SoundManager.PlayClip("GM_Quest_Success_Screen_Stinger_02");
		displayPump = new PumpQueue();
		displayPump.Delay = 0.2f;
		EntityPersistentData userQuest = GameState.Player.Quests[QuestId];
		// This one quest template also records a raffle ticket each time the popup is initialized.
		if(userQuest.EntityTemplateId == "e_quest_014_mq03_02") {
			ServiceLocator.Raffle.RecordRaffleTicket("Beat Count Irvingford", 15);
		}
		SuccessLevel = successLevel;
		switch(successLevel)
		{
			case "Fail":
				FailLabel.text = JB.Loc("result_" + successLevel);
				FailLabel.gameObject.SetActive(true);
				break;
			case "Success":
				SuccessLabel.text = JB.Loc("result_" + successLevel);
				SuccessLabel.gameObject.SetActive(true);
				break;
			case "GreatSuccess":
				GreatLabel.text = JB.Loc("result_" + successLevel);
				GreatLabel.gameObject.SetActive(true);
				break;
			case "CriticalSuccess":
				CritLabel.text = JB.Loc("result_" + successLevel);
				CritLabel.gameObject.SetActive(true);
				break;
		}
	
		int influence = 0;
		// Rolls are added into the caller's grants dictionary in place, e.g. grants {gold:100}
		// plus rolls {gold:25, gem:2} gives {gold:125, gem:2}.
		if(rolls != null) {
			foreach(KeyValuePair<string, int> pair in rolls) {
				if(grants.ContainsKey(pair.Key)) {
					grants[pair.Key] += pair.Value;
				} else {
					grants[pair.Key] = pair.Value;
				}
			}
		}
		if(missionRolls != null) {
			foreach(KeyValuePair<string, int> pair in missionRolls) {
				// The mission dictionary is created only when there are mission rolls to put in
				// it.
				if(missionGrants == null) {
					missionGrants = new Dictionary<string, double>();
				}
				if(missionGrants.ContainsKey(pair.Key)) {
					missionGrants[pair.Key] += pair.Value;
				} else {
					missionGrants[pair.Key] = pair.Value;
				}
			}
		}
	
		if(grants != null){
			// Account xp is truncated to int and shown with group separators, e.g. 1234.7 becomes
			// "1,234".
			if(grants.ContainsKey("e_resource_accountxp")) {
				influence += (int)grants["e_resource_accountxp"];
			}
			InfluenceLabel.text = influence.ToString("N0");
			int i = 0;
			foreach (KeyValuePair<string, double> pair in grants) {
				// Slots fill in dictionary order and stop at RewardSlots.Length; RewardLabels and
				// RewardGearNotifs are indexed by the same i and must be at least as long.
				if(i >= RewardSlots.Length) break;
				// Because of the continue, i only counts entries that actually take a slot.
				if(pair.Key == "e_resource_accountxp") continue; // Skip account xp, already shown above.
				GameObject slot = RewardSlots[i];
				UILabel label = RewardLabels[i];
				GameObject et = ServiceLocator.EntityTemplates.getEntityTemplateByName(pair.Key);
				double grantAmount = pair.Value;
				if (et != null) {
					AssetComponent asset = et.GetComponent<AssetComponent>();
					if (asset != null) {
						// The icon loads asynchronously; slot, label and grantAmount are declared
						// inside the loop, so each callback keeps its own values, and the amount
						// text appears only once the icon has arrived.
						ServiceLocator.ResourceCache.Create(asset.FramedIcon, slot, (go) => {
							// Item is ready to go.
							slot.AddChild(go);
							go.transform.localPosition = Vector3.zero;
							go.transform.localScale = Vector3.one;
							go.GetComponent<UIWidget>().depth = slot.GetComponent<UIWidget>().depth + 1;
							label.text = "<" + grantAmount.ToString();
						}, false);
					}
				}
				if (GameState.Player.CanUseGear(pair.Key))
				{
					if(RewardGearNotifs[i] != null)
						RewardGearNotifs[i].SetActive(true);
				}
				else
				{
					if(RewardGearNotifs[i] != null)
						RewardGearNotifs[i].SetActive(false);
				}
				// Each slot is revealed in turn with a 0.1 second pause after it, on top of the
				// pump's 0.2 second delay.
				displayPump.AddShow(slot);
				displayPump.AddPause(0.1f);
				i++;
			}
			int totalRewards = grants.Count;
			// Mission rewards are skipped on failure, and the break below means only the first
			// mission grant is ever shown.
			if(missionGrants != null && SuccessLevel != "Fail") {
				foreach (KeyValuePair<string, double> pair in missionGrants) {
					UILabel label = MissionRewardLabel;
					GameObject et = ServiceLocator.EntityTemplates.getEntityTemplateByName(pair.Key);
					double grantAmount = pair.Value;
					if (et != null) {
						AssetComponent asset = et.GetComponent<AssetComponent>();
						if (asset != null) {
							ServiceLocator.ResourceCache.Create(asset.FramedIcon, MissionReward, (go) => {
								// Item is ready to go.
								MissionReward.AddChild(go);
								go.transform.localPosition = new Vector3(10,20,0);
								go.transform.localScale = Vector3.one;
								go.GetComponent<UIWidget>().depth = MissionReward.GetComponent<UIWidget>().depth + 1;
								label.text = "<" + grantAmount.ToString();
							}, false);
						}
					}
					if (GameState.Player.CanUseGear(pair.Key))
					{
						if(MissionRewardGearNotif != null)
							MissionRewardGearNotif.SetActive(true);
					}
					else
					{
						if(MissionRewardGearNotif != null)
							MissionRewardGearNotif.SetActive(false);
					}
					displayPump.AddShow(MissionReward);
					displayPump.AddPause(0.15f);
					totalRewards ++;
					break;
				}
			}
			//Shift the grid accordingly
			foreach(GameObject slot in RewardSlots) {
				// The shift uses the number of filled slots, e.g. 2 shown gives (6-2)*45 = 180
				// units to the right, while 6 shown gives no shift.
				float shiftX = (6-i)*45;
				slot.transform.setLocalX(slot.transform.localPosition.x + shiftX);
			}
		}
		// Influence and the Done button are queued last, so Done appears only after every reward
		// has been revealed.
		displayPump.AddShow(InfluenceRoot);
		displayPump.AddPause(0.25f);
		displayPump.AddShow(DoneButton);	
		// The popup is reported ready only after the whole reveal queue has been built.
		ServiceLocator.UIManager.OnPopupReady(this);
	}

	/// <summary>
	/// The defense sync happens before the popup closes.
	/// </summary>
	public void OnDoneClicked() {
		ServiceLocator.PvpManager.SyncDefense(true);
		Close();
	}

	/// <summary>
	/// Destroying the pump stops any reveals still pending before the available quest count is
	/// recalculated.
	/// </summary>
	public override void Close() {
		displayPump.Destroy();
		ServiceLocator.QuestManager.RecalculateNumberOfAvailableQuests();
		base.Close();
	}

	/// <summary>
	/// The quest rewards are granted here, at cleanup, rather than when they are displayed.
	/// </summary>
	public override void Cleanup() {
		ServiceLocator.QuestManager.GrantQuestRewards(QuestId);
		base.Cleanup();
	}
	
	public override void HandleEscapeIntent() {
		// Intentionally do not allow the player to escape out of this popup
	}

	public override void OnOpen() {
		displayPump.Start();
	}
	
	/// <summary>
	/// Both prefab names are loaded as QuestRewardsPopup, and Init runs right after queuing, before
	/// OnOpen starts the pump.
	/// </summary>
	public static void ShowPopup(string questId, string successLevel, Dictionary<string, int> rolls, Dictionary<string, int> missionRolls, Dictionary<string, double> grants, Dictionary<string, double> missionGrants) {
		string popup = "QuestRewardsPopup";
		if(successLevel == "Fail") {
			// player lost the battle, show fail popup, not reward popup
			popup = "QuestDefeatPopup";
		}
		QuestRewardsPopup questPopup = ServiceLocator.UIManager.QueuePopup<QuestRewardsPopup>(popup, true, true, -1);
		questPopup.Init(questId, successLevel, rolls, missionRolls, grants, missionGrants);
	}

	public override void OnInterceptorClick() {
		// Background clicks are ignored until the pump has revealed the Done button, so the player
		// cannot dismiss the popup before seeing every reward.
		if(DoneButton != null && DoneButton.activeSelf) {
			base.OnInterceptorClick();
		}
	}
}
