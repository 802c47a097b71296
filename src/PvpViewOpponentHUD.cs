/*
 * Drives the pre-battle screen where the player inspects a matched opponent and chooses to fight,
 * switch to a new opponent or back out. Init fills in names, loot, power, costs and trophy stakes,
 * lays out the guild rows, resets the recording toggle and starts a countdown whose completion
 * calls StartFight. The isTransitioning flag guards the back, find-new and fight handlers so that
 * only one of them leaves the screen, and nothing here clears it once set. StartFight may begin a
 * recording before ReallyStart passes the stored power values to PvpManager.StartCombat.
 * TransitionOut slides the header, footer and recording controls off screen before running the
 * supplied callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PvpViewOpponentHUD : MonoBehaviour {
	public GameObject HeaderRoot;
	public GameObject FooterRoot;
	public GameObject LootRoot;
	public GameObject FindNextRoot;
	public GameObject TimerRoot;

	public UILabel MyName;
	public UILabel OpponentName;
	public UILabel OpponentCoinLabel;
	public UILabel OpponentMaterialLabel;
	public UILabel FoodCostLabel;
	public UILabel TrophyLabel;
	public UILabel FindNewCostLabel;
	public UILabel FindNewButtonLabel;
	public UILabel FightButtonLabel;
	public UILabel TimerHeaderLabel;
	public UILabel TimerLabel;

	public UILabel PowerLabel; // opp power
	public UILabel MyGoldLabel;
	public UILabel SelfPowerLabel;
	public GameObject MyGuildRootGO;
	public UILabel MyGuildLabel;
	public GameObject MyGuildBannerGO;
	public GameObject MyPowerRootGO;
	public GameObject OpponentGuildRootGO;
	public UILabel OpponentGuildLabel;
	public GameObject OpponentGuildBannerGO;
	public GameObject OpponentPowerRootGO;

	/// <summary>
	/// Local Y positions for the two power rows; Init picks one per side depending on whether that
	/// side shows a guild row.
	/// </summary>
	public float OpponentPowerPositionYNoGuild = 4;
	public float OpponentPowerPositionYWithGuild = -33;
	public float MyPowerPositionYNoGuild = 4;
	public float MyPowerPositionYWithGuild = -33;
	
	protected int findNextCost;
	/// <summary>
	/// Stored by Init for ReallyStart, which passes them to StartCombat and to the attack quality
	/// stat.
	/// </summary>
	protected int myPower;
	protected int theirPower;
	/// <summary>
	/// Set by every exit path; it blocks repeated clicks and a second start while a transition is
	/// under way.
	/// </summary>
	protected bool isTransitioning = false;
	protected PumpQueue actionPump;
	/// <summary>
	/// Kept so that StartFight can close an open out-of-resource prompt when the fight begins.
	/// </summary>
	protected OutOfResourcePopupBehavior OORPopup;

	public void Init ()
	{
		// Zeroes the player's PVPShieldEndDate counter as soon as the opponent screen is
		// initialised.
		GameState.Player.Counters["PVPShieldEndDate"] = 0;

		MyName.text = GameState.Player.ScreenName;
		OpponentName.text = ServiceLocator.PvpManager.OpponentPlayer.ScreenName;

		OpponentCoinLabel.text = ServiceLocator.PvpManager.TotalDefenderCoins.ToString("N0");
		OpponentMaterialLabel.text = ServiceLocator.PvpManager.TotalDefenderMats.ToString("N0");

		ServiceLocator.SoundManager.DisableAmbience();		
		ServiceLocator.SoundManager.AddBackgroundMusic("CombatSelectTheme");

		// Opponent power is their defending hero power plus their map's defense power; these
		// locals shadow the fields until they are copied a few lines below.
		int theirPower = ServiceLocator.PvpManager.OpponentPlayer.GetTotalDefendingHeroPower() + ServiceLocator.PvpManager.OpponentMap.GetTotalDefensePower();
		int myPower = GetPlayerPower();

		ServiceLocator.Stats.Count("pvp", "find", myPower.ToString(), theirPower.ToString(), ServiceLocator.PvpManager.FindAttempts.ToString());

		float normalizedDelta = ((float)myPower - (float)theirPower) / myPower;
		this.myPower = myPower;
		this.theirPower = theirPower;

		ServiceLocator.Stats.Count("pvp", "suggest", Util.GetQuality(myPower, theirPower));
		
		PowerLabel.text = JB.LocWithParams("pvp_power", Hash.Create("power", theirPower.ToString("N0")));
		SelfPowerLabel.text = JB.LocWithParams("pvp_power", Hash.Create("power", myPower.ToString("N0")));

		MyGoldLabel.text = GameState.Player.GetResourceValue("e_resource_coin").ToString("N0");
		// The find cost is tuned by the GuildhallLevel counter and the food cost by the
		// GarrisonLevel counter.
		int gardenLevel = (int)GameState.Player.Counters["GuildhallLevel"];
		findNextCost = ServiceLocator.GameTuningManager.GetFindOpponentCost(gardenLevel);
		FindNewCostLabel.text = findNextCost.ToString();

		int garrisonLevel = (int)GameState.Player.GetCounterValue("GarrisonLevel");
		
		FightButtonLabel.text = JB.Loc("button_label_fight");
		
		int foodCost = ServiceLocator.GameTuningManager.GetFindOpponentFoodCost(garrisonLevel);

		FoodCostLabel.text = foodCost.ToString("N0");

		MasterTuningComponent mtc = ServiceLocator.EntityTemplates.getEntityTemplateByName("e_master_tuning").GetComponent<MasterTuningComponent>();

		string win = ServiceLocator.PvpManager.TrophiesOnWin.ToString("N0");
		string los = ServiceLocator.PvpManager.TrophiesOnLose.ToString("N0");
		// The loss part of the stakes carries an NGUI color tag; with TrophiesOnWin 12 and
		// TrophiesOnLose 0 the label reads W+12, and with TrophiesOnLose 8 it reads W+12[FF9494] /
		// L8.
		string s = "W+"+win+"[FF9494] / L";

		if (ServiceLocator.PvpManager.TrophiesOnLose == 0)
		{
			s = "W+"+win;
		}else{
			s = "W+"+win+"[FF9494] / L"+los;
		}

		TrophyLabel.text = s;
		// Each Init adds a TimerDisplay to the timer label; when PVPChooseOpponentTime runs out it
		// calls StartFight, so a player who has not decided is sent into the fight.
		TimerDisplay td = TimerLabel.gameObject.AddComponent<TimerDisplay>();
		td.Init(MasterTuningComponent.Instance.PVPChooseOpponentTime);
		td.OnCompleteCallback = StartFight;
		td.StartTimer();

		// Each side's guild row is shown only when that side has a guild, and its power row moves
		// to the matching Y so the layout suits either case.
		if (GameState.Player.Guild != null)
		{
			MyGuildRootGO.SetActive(true);
			MyGuildLabel.text = GameState.Player.Guild.GuildName;
			MyPowerRootGO.transform.localPosition = new Vector3(MyPowerRootGO.transform.localPosition.x, MyPowerPositionYWithGuild, MyPowerRootGO.transform.localPosition.z);
			GuildSigil.Render(MyGuildBannerGO, GameState.Player.Guild);
		}
		else
		{
			MyGuildRootGO.SetActive(false);
			MyPowerRootGO.transform.localPosition = new Vector3(MyPowerRootGO.transform.localPosition.x, MyPowerPositionYNoGuild, MyPowerRootGO.transform.localPosition.z);
		}
		if (ServiceLocator.PvpManager.OpponentPlayer.GuildMembership != null)
		{
			OpponentGuildRootGO.SetActive(true);
			OpponentGuildLabel.text = ServiceLocator.PvpManager.OpponentPlayer.GuildMembership.GuildName;
			OpponentPowerRootGO.transform.localPosition = new Vector3(OpponentPowerRootGO.transform.localPosition.x, OpponentPowerPositionYWithGuild, OpponentPowerRootGO.transform.localPosition.z);
			GuildSigil.Render(OpponentGuildBannerGO, ServiceLocator.PvpManager.OpponentPlayer.GuildMembership, 100);
		}
		else
		{
			OpponentGuildRootGO.SetActive(false);
			OpponentPowerRootGO.transform.localPosition = new Vector3(OpponentPowerRootGO.transform.localPosition.x, OpponentPowerPositionYNoGuild, OpponentPowerRootGO.transform.localPosition.z);
		}

		// show the recording controls whenever recording is available
		if(ServiceLocator.RecordingManager.IsRecordingFunctionalityAvailable)
		{
			// destroy any old video remaining from the previous match, if no new matchup appeared in the prior instance
			ServiceLocator.RecordingManager.FlushPendingVideo();

			// show the record toggle 
			RecordRootGO.SetActive(true);

			// reset the toggle to false for the next match
			RecordNoCheckGO.SetActive(true);
			RecordYesCheckGO.SetActive(false);
		}
		else
		{
			RecordRootGO.SetActive(false);
		}

		// Revenge matches hide the find-next controls.
		if (ServiceLocator.PvpManager.IsRevenge)
		{
			FindNextRoot.SetActive(false);
		}
		else
		{
			FindNextRoot.SetActive(true);
		}
	}

	/// <summary>
	/// Sums the power of every entry in AttackUnitData (only when AttackUnits is non-null) and of
	/// each hero in TroopIds and LeaderIds. Each one is looked up through its template's
	/// StatisticsComponent, and each power is truncated to an int before it is added.
	/// </summary>
	protected int GetPlayerPower ()
	{
		int x = 0;

		if (ServiceLocator.PvpManager.AttackUnits != null)
		{
			var d = ServiceLocator.PvpManager.AttackUnitData;
			foreach(var kvp in d)
			{
				var e = kvp.Value;
				var et = ServiceLocator.EntityTemplates.getEntityTemplateByName(e.EntityTemplateId);
				var stats = et.GetComponent<StatisticsComponent>().GetAllStatsForDisplay(e.Stats);

				x += (int)et.GetComponent<StatisticsComponent>().GetPower(e);
			}
		}

		foreach(string heroId in ServiceLocator.PvpManager.TroopIds)
		{
			var e = GameState.Player.Heroes[heroId];
			var et = ServiceLocator.EntityTemplates.getEntityTemplateByName(e.EntityTemplateId);
			var stats = et.GetComponent<StatisticsComponent>().GetAllStatsForDisplay(e.Stats);

			x += (int)et.GetComponent<StatisticsComponent>().GetPower(e);
		}

		foreach(string heroId in ServiceLocator.PvpManager.LeaderIds)
		{
			var e = GameState.Player.Heroes[heroId];
			var et = ServiceLocator.EntityTemplates.getEntityTemplateByName(e.EntityTemplateId);
			var stats = et.GetComponent<StatisticsComponent>().GetAllStatsForDisplay(e.Stats);

			x += (int)et.GetComponent<StatisticsComponent>().GetPower(e);
		}
		
		return x;
	}

	/// <summary>
	/// Declines this opponent: stops the countdown, queues a matchmaking pass with the opponent's
	/// id and power, and leaves combat.
	/// </summary>
	public void OnBackClick ()
	{
		if(!isTransitioning)
		{
			isTransitioning = true;
			TimerLabel.GetComponent<TimerDisplay>().StopTimer();

			MatchmakingPassTransaction t = new MatchmakingPassTransaction(ServiceLocator.PvpManager.OpponentId, ServiceLocator.PvpManager.DefenderPower);
			t.queue();

			ServiceLocator.PvpManager.ExitCombat();
		}
	}

	/// <summary>
	/// If coins fall short, for example a cost of 500 against 320 coins, the deficit of 180 goes to
	/// an out-of-resource prompt that names OnFindNewClick as its callback. Otherwise the pass is
	/// queued and a new opponent is requested; no coins are deducted in this method.
	/// </summary>
	public void OnFindNewClick ()
	{
		if(!isTransitioning)
		{
			int coins = (int)GameState.Player.GetResourceValue("e_resource_coin");
			int deficit = findNextCost - coins;
			if(deficit > 0)
			{
				Dictionary<string, int> cost = new Dictionary<string, int>();
				cost["e_resource_coin"] = deficit;
				OORPopup = ServiceLocator.UIManager.ShowOutOfResource(cost, "pvp", "matchmaking", this, "OnFindNewClick");
			}
			else
			{
				isTransitioning = true;
				TimerLabel.GetComponent<TimerDisplay>().StopTimer();

				MatchmakingPassTransaction t = new MatchmakingPassTransaction(ServiceLocator.PvpManager.OpponentId, ServiceLocator.PvpManager.DefenderPower);
				t.queue();

				ServiceLocator.PvpManager.FindNewOpponent();
			}
		}
	}

	public void OnFightClick ()
	{
		if(!isTransitioning)
		{
			StartFight();
		}
	}

	/// <summary>
	/// Reached from OnFightClick or from the countdown's completion; it sets isTransitioning itself
	/// because the timer path skips the click guard.
	/// </summary>
	public void StartFight ()
	{
		isTransitioning = true;
		ServiceLocator.SoundManager.PlayClip("GM_press_start_combat_button_01");

		TimerLabel.GetComponent<TimerDisplay>().StopTimer();

		if (OORPopup != null)
		{
			OORPopup.Close();
		}

		// With recording chosen, combat starts only from the BeginRecording callback; otherwise
		// any leftover video is discarded and combat starts at once.
		if(m_ShouldRecord)
		{
			ServiceLocator.RecordingManager.BeginRecording(new Callback(ReallyStart));
		}
		else
		{
			// destroy any old video remaining from a previous match
			ServiceLocator.RecordingManager.FlushPendingVideo();

			ReallyStart();
		}

	}

	/// <summary>
	/// Logs the start milestone and the attack quality, then starts combat with the stored powers
	/// and the opponent's screen name.
	/// </summary>
	protected void ReallyStart ()
	{
		JB.Milestone("pvp_start", null, null, null, null);
		ServiceLocator.Stats.Count("pvp", "attack", Util.GetQuality(myPower, theirPower));
		ServiceLocator.PvpManager.StartCombat(myPower, theirPower, ServiceLocator.PvpManager.OpponentPlayer.ScreenName, false);
	}

	public void OnTestClick ()
	{
		ServiceLocator.PvpManager.StartCombat("e_combat_test_02");
	}

	/// <summary>
	/// Moves the header up and the record controls and footer down by 200 units over 0.5 seconds,
	/// then deactivates them. After a further one-second pause the queue completes and runs the
	/// callback.
	/// </summary>
	public void TransitionOut (TimeoutHandler callback)
	{
		isTransitioning = true;
		float t = 0.5f;
		float offset = 200;

		actionPump = new PumpQueue();
		actionPump.Interval = 0;
		actionPump.OnCompleteCallback = callback;
		HeaderRoot.GetComponent<UIWidget>().enabled = false;
		FooterRoot.GetComponent<UIWidget>().enabled = false;
		RecordRootGO.GetComponent<UIWidget>().enabled = false;
		actionPump.AddMove(HeaderRoot, HeaderRoot.transform.localPosition + new Vector3(0, offset), t, iTween.EaseType.linear);
		actionPump.AddMove(RecordRootGO, RecordRootGO.transform.localPosition + new Vector3(0, -offset), t, iTween.EaseType.linear);
		actionPump.AddMove(FooterRoot, FooterRoot.transform.localPosition + new Vector3(0, -offset), t, iTween.EaseType.linear);
		actionPump.AddPause(t);
		actionPump.AddCallback(delegate {
			RecordRootGO.SetActive(false);
			HeaderRoot.SetActive(false);
			FooterRoot.SetActive(false);
		}, null);
		actionPump.AddPause(t*2);
		actionPump.Start();
	}


	//############################RECORDING############################//
	public GameObject RecordRootGO;
	public UILabel RecordLabel;
	public UILabel RecordOnLabel;
	public UILabel RecordOffLabel;
	public GameObject RecordYesCheckGO;
	public GameObject RecordNoCheckGO;

	/// <summary>
	/// Written only by the two toggle handlers below and read by StartFight.
	/// </summary>
	protected bool m_ShouldRecord = false;

	/// <summary>
	/// Clears m_ShouldRecord and shows the unchecked mark, so this handler is the one that turns
	/// recording off.
	/// </summary>
	public void OnYesRecordClick ()
	{
		ServiceLocator.SoundManager.ButtonClick();
		m_ShouldRecord = false;
		RecordYesCheckGO.SetActive(false);
		RecordNoCheckGO.SetActive(true);
	}

	public void OnNoRecordClick ()
	{
		ServiceLocator.SoundManager.ButtonClick();
		
		// The first time Util.DoOnce reports true, an intro popup is shown and its record button
		// calls this method again; once DoOnce returns false, recording is switched on and the
		// checked mark is shown.
		bool firstInstance =  Util.DoOnce("record_prompt_intro");
		
		if (firstInstance)
		{
			OneButtonPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<OneButtonPopup>("DefaultPopup", true, false);
			popup.Setup2Buttons(JB.Loc("record_intro_title"), JB.Loc("record_intro_body"), "cancel", "record", this, null, "OnNoRecordClick");
		}
		else
		{
			m_ShouldRecord = true;
			RecordNoCheckGO.SetActive(false);
			RecordYesCheckGO.SetActive(true);
		}
	}
	//###################################################################//
}
