/*
 * Shows the end-of-battle result popup and records the battle's side effects. Init branches on
 * result.VictoryStars. A defeat plays a sound, picks a random tip, logs stats and returns early. A
 * victory also fills the trophy, coin, material and extra-reward widgets and builds a PumpQueue
 * that reveals them one after another. A non-empty CombatEntityTemplateId marks a campaign (pve)
 * battle and an empty one a player match, and each has its own stats, achievement and raffle
 * handling. OnOpen starts the reveal queue, and OnDoneClick offers any pending recording before
 * leaving combat and closing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PvpVictoryPopup : PopupBehavior
{
	public UILabel VictoryLabel;
	public UILabel LootLabel;
	public UILabel TrophyLabel;
	public UILabel TrophyAmountLabel;
	public UILabel CoinLabel;
	public UILabel MaterialLabel;
	public UILabel DoneButtonLabel;
	public UILabel TipLabel;
	public UILabel ExtraRewardLabel;
	public GameObject CoinRoot;
	public GameObject MaterialRoot;
	public GameObject RewardsPanel;
	public GameObject DoneButton;
	public GameObject Background;
	public GameObject GodRays;
	public GameObject TrophyRoot;
	public GameObject RewardRoot;
	public GameObject EveryPlayButton;

	protected int numStars = 0;
	/// <summary>
	/// Reveal queue, built by Init on victory only; it stays null after a defeat, so OnOpen then
	/// has nothing to start.
	/// </summary>
	protected PumpQueue displayPump;
	protected PvpBattleResult result;

	/// <summary>
	/// Must run before the popup opens, because OnOpen only starts the queue built here; both
	/// outcomes call OnPopupReady, the defeat branch before its early return.
	/// </summary>
	public void Init (PvpBattleResult result)
	{
		this.result = result;

		ServiceLocator.SoundManager.RemoveBackgroundMusic();

		if (ServiceLocator.PvpManager.AttackerPower >= 1000)
		{
			ServiceLocator.Raffle.RecordRaffleTicket ("Brought 1000 or more power into battle!", 7);
		}

		ServiceLocator.SoundManager.EnableAmbience();
		ServiceLocator.SoundManager.LowPass = false;

		// Any star counts as a win; zero stars takes the defeat branch, which returns before any
		// reward widget or reveal queue is set up.
		if (result.VictoryStars > 0)
		{
			if (! string.IsNullOrEmpty(ServiceLocator.PvpManager.CombatEntityTemplateId))
			{
				JB.EndCombatMilestone(ServiceLocator.PvpManager.CombatEntityTemplateId);

				if (ServiceLocator.PvpManager.CombatEntityTemplateId == "e_combat_pve_campaign01_01")
				{
					ServiceLocator.Raffle.RecordRaffleTicket ("Beat the Crull brothers", 2);
				}
				if (ServiceLocator.PvpManager.CombatEntityTemplateId == "e_combat_pve_campaign01_02")
				{
					ServiceLocator.Raffle.RecordRaffleTicket ("Beat the Seawatch Trio", 3);
				}

				ServiceLocator.Stats.Count ("pve", "win", ServiceLocator.PvpManager.AttackerPower.ToString (), ServiceLocator.PvpManager.DefenderPower.ToString (), ServiceLocator.PvpManager.CombatEntityTemplateId, ServiceLocator.PvpManager.AreHeroesFullyStaffed.ToString (), ServiceLocator.PvpManager.AreUnitsFullyStaffed.ToString ());
			}
			else
			{
				ServiceLocator.AchievementManager.UpdateAchievementProgress 
				(
					AchievementManager.PVP_MATCH,
					1,
					0
				);

				// The three trophy thresholds are checked independently, so a player holding 1000
				// trophies records all three tickets.
				if ((double)GameState.Player.GetResourceValue("e_resource_pvp_trophy") >= 100)
				{
					ServiceLocator.Raffle.RecordRaffleTicket ("Got 100+ Trophies", 3);
				}
				if ((double)GameState.Player.GetResourceValue("e_resource_pvp_trophy") >= 500)
				{
					ServiceLocator.Raffle.RecordRaffleTicket ("Got 500+ Trophies", 5);
				}
				if ((double)GameState.Player.GetResourceValue("e_resource_pvp_trophy") >= 1000)
				{
					ServiceLocator.Raffle.RecordRaffleTicket ("Got 1000+ Trophies", 10);
				}

				if (ServiceLocator.PvpManager.DefenderName == "PlayerAlpha")
				{
					ServiceLocator.Raffle.RecordRaffleTicket ("Stole Resources from PlayerAlpha", 5);
				}
				if (ServiceLocator.PvpManager.DefenderName == "PlayerBeta")
				{
					ServiceLocator.Raffle.RecordRaffleTicket ("Stole Resources from PlayerBeta", 5);
				}
				if (ServiceLocator.PvpManager.WasRevenge)
				{
					ServiceLocator.Raffle.RecordRaffleTicket ("Won a revenge against another player", 7);
				}

				// The counter is incremented before it is read, so the first win reads 1 and
				// passes the first check; the tenth and every later win also pass the second.
				GameState.Player.incrementCounter("PVPAttackWins");
				int wins = (int)GameState.Player.GetCounterValue("PVPAttackWins");
				if (wins >= 1)
				{
					ServiceLocator.Raffle.RecordRaffleTicket ("Won a pvp match", 1);
				}

				if (wins >= 10)
				{
					ServiceLocator.Raffle.RecordRaffleTicket ("Won 10 or more pvp matches", 3);
				}

				ServiceLocator.Stats.Count ("pvp", "attack_win", ServiceLocator.PvpManager.AttackerPower.ToString (), ServiceLocator.PvpManager.DefenderPower.ToString (), result.AttackerTrophyDelta.ToString (), result.TotalCoins.ToString (), result.TotalMaterials.ToString ());
			}

			ServiceLocator.SoundManager.PlayClip ("Combat_Victory_Stinger");
		}
		else
		{
			// UnityEngine.Random.Range with int arguments excludes the upper bound, so accounts
			// below level 11 draw tips 1 to 4 and level 11 or higher draw tips 1 to 9.
			int max = 5;
			if (GameState.Player.AccountLevel >= 11)
			{
				max = 10;
			}
			TipLabel.text = JB.Loc("defeat_tip_" + UnityEngine.Random.Range(1, max));

			if (! string.IsNullOrEmpty(ServiceLocator.PvpManager.CombatEntityTemplateId))
			{
				ServiceLocator.Stats.Count ("pve", "loss", ServiceLocator.PvpManager.AttackerPower.ToString (), ServiceLocator.PvpManager.DefenderPower.ToString (), ServiceLocator.PvpManager.CombatEntityTemplateId, ServiceLocator.PvpManager.AreHeroesFullyStaffed.ToString (), ServiceLocator.PvpManager.AreUnitsFullyStaffed.ToString ());
			}
			else
			{
				ServiceLocator.AchievementManager.UpdateAchievementProgress 
				(
					AchievementManager.PVP_MATCH,
					1,
					0
				);

				GameState.Player.incrementCounter("PVPAttackLoss");

				ServiceLocator.Stats.Count ("pvp", "attack_loss", ServiceLocator.PvpManager.AttackerPower.ToString (), ServiceLocator.PvpManager.DefenderPower.ToString ());
			}

			ServiceLocator.SoundManager.PlayClip ("UI_CombatDefeat");

			ServiceLocator.UIManager.OnPopupReady(this);

			// Only player matches mark the leaderboard dirty; campaign battles leave it unchanged,
			// on both the defeat and victory paths.
			if (string.IsNullOrEmpty (ServiceLocator.PvpManager.CombatEntityTemplateId))
			{
				ServiceLocator.PvpManager.LeaderboardDirty = true;
			}

			return;
		}

		// A zero delta leaves the amount label untouched; a negative delta on a win turns the
		// amount red and hides the god rays.
		if (result.AttackerTrophyDelta != 0 && TrophyAmountLabel != null)
		{
			TrophyAmountLabel.text = result.AttackerTrophyDelta.ToString ();
			if (result.AttackerTrophyDelta < 0)
			{
				TrophyAmountLabel.color = Color.red;
				if(GodRays != null)
				{
					GodRays.SetActive(false);
				}
			}
		}

		if (string.IsNullOrEmpty (ServiceLocator.PvpManager.CombatEntityTemplateId))
		{
			ServiceLocator.PvpManager.LeaderboardDirty = true;
		}

		DoneButtonLabel.text = JB.Loc("button_label_done");
		// N0 formats with group separators and no decimals in the current culture, for example
		// 12345 becomes 12,345.
		CoinLabel.text = result.TotalCoins.ToString ("N0");
		MaterialLabel.text = result.TotalMaterials.ToString ("N0");

		// Render extra rewards if needed (in a PVE campaign through master tuning)
		if (result.VictoryStars > 0 && RewardRoot != null && result.HasExtraRewards)
		{
			// Only the first entry is shown: the loop breaks after one pass, so the kvp captured
			// by the delegate always refers to that entry.
			foreach (KeyValuePair<string, int> kvp in result.ExtraRewards)
			{
				GameObject rewardGO = ServiceLocator.EntityTemplates.getEntityTemplateByName (kvp.Key);
				AssetComponent assetComponent = rewardGO.GetComponent<AssetComponent> ();
				
				// The icon arrives through a callback, which parents it under RewardRoot, resets
				// its position and scale, draws it one depth above the Done label and sizes it
				// square at UI_SIZE_MEDIUM.
				ServiceLocator.ResourceCache.Create (assetComponent.FramedIcon, RewardRoot, delegate (GameObject go) {
					if (go != null)
					{
						RewardRoot.AddChild(go);
						go.transform.localPosition = Vector3.zero;
						go.transform.localScale = Vector3.one;
						go.GetComponent<UIWidget>().depth = DoneButtonLabel.GetComponent<UIWidget>().depth + 1;
						go.GetComponent<UIBasicSprite>().height = go.GetComponent<UIBasicSprite>().width = GameConstants.UI_SIZE_MEDIUM;

						// A count label appears only for quantities above one: a value of 3 shows
						// the label, while a value of 1 hides it.
						if (kvp.Value > 1)
						{
							ExtraRewardLabel.gameObject.SetActive (true);
							ExtraRewardLabel.text = "<" + kvp.Value.ToString ("N0");
						}
						else
						{
							ExtraRewardLabel.gameObject.SetActive (false);
						}
					}
				});
			// There's only a single kvp value supported for now, so just let this for loop end by breaking
			break;
			}
		}
		else if (ExtraRewardLabel != null)
		{
			ExtraRewardLabel.gameObject.SetActive (false);
		}

		// Reveal order is trophies (only with a nonzero delta), then coins, then materials, a
		// short pause, the recording stop and finally the Done button; each show is followed by a
		// pause of that element's open animation time.
		displayPump = new PumpQueue();

		displayPump.Delay = 0.25f;

		if(TrophyRoot != null && result.AttackerTrophyDelta != 0)
		{
			displayPump.AddShow(TrophyRoot);
			displayPump.AddPause(GetOpenAnimTime(TrophyRoot));
		}

		if(CoinRoot != null)
		{
			displayPump.AddShow(CoinRoot);
			displayPump.AddPause(GetOpenAnimTime(CoinRoot));
		}

		if(MaterialRoot != null)
		{
			displayPump.AddShow(MaterialRoot);
			displayPump.AddPause(GetOpenAnimTime(MaterialRoot));
		}

		displayPump.AddPause(0.05f);

		// Recording is stopped after the rewards are revealed and before the Done button is shown.
		displayPump.AddCallback(StopRecording, null);

		displayPump.AddShow(DoneButton);

		displayPump.AddPause(GetOpenAnimTime(DoneButton));

		ServiceLocator.UIManager.OnPopupReady(this);
	}

	public void StopRecording()
	{
		ServiceLocator.RecordingManager.StopRecording();
	}

	/// <summary>
	/// Returns true when a recording is waiting and a delete/save prompt was opened; the prompt's
	/// buttons call OnVideoCancelled or OnVideoShared by name on this popup.
	/// </summary>
	public bool ShareVideoIfAppropriate()
	{
		if(ServiceLocator.RecordingManager.HasPendingRecordingAvailable)
		{
			OneButtonPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<OneButtonPopup>("DefaultPopup", true, false);
			popup.Setup2Buttons(JB.Loc("record_complete_title"), JB.Loc("record_complete_body"), "delete", "save", this, "OnVideoCancelled", "OnVideoShared");
			
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Discards the pending clip, then re-runs OnDoneClick so the popup closes through the normal
	/// exit path.
	/// </summary>
	public void OnVideoCancelled ()
	{
		ServiceLocator.RecordingManager.FlushPendingVideo();

		OnDoneClick();
	}

	/// <summary>
	/// Opens the share prompt for the clip, then re-runs OnDoneClick to continue the exit.
	/// </summary>
	public void OnVideoShared ()
	{
		ServiceLocator.RecordingManager.PromptShare();

		OnDoneClick();
	}

	public override void OnOpen ()
	{
		if (displayPump != null)
		{
			displayPump.Start();
		}
	}

	/// <summary>
	/// Exit is deferred while ShareVideoIfAppropriate returns true; the video prompt's callbacks
	/// call back in here once the player chooses.
	/// </summary>
	public void OnDoneClick ()
	{
		if(ShareVideoIfAppropriate())
		{
			return;
		}

		ServiceLocator.PvpManager.ExitCombat();

		if(GodRays != null)
		{
			GodRays.SetActive(false);
		}

		TweenStyle = PopupBehavior.OpenTween.FadeIn;

		Close();
	}

	public void CleanUp ()
	{

	}

	/// <summary>
	/// Escape intents are ignored; the popup is left through OnDoneClick or the interceptor once
	/// Done is visible.
	/// </summary>
	public override void HandleEscapeIntent ()
	{

	}

	public void ShowDoneButton ()
	{
		DoneButton.SetActive(true);
	}

	/// <summary>
	/// Outside taps reach the base handler only once the Done button is active, which the reveal
	/// queue does last on a win.
	/// </summary>
	public override void OnInterceptorClick ()
	{
		if (DoneButton != null && DoneButton.activeSelf)
		{
			base.OnInterceptorClick();
		}
	}
}
