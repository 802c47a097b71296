/*
 * Builds Requirement objects with Requirement.Create from dictionaries shaped like server data,
 * and checks them in three setups. The first is a plain combat-state dictionary. The second is a
 * running combat with one offensive hero, passed as an entry and its hero data. The third is a
 * login whose town fixture fires triggers.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class CombatTests
{
	private static Requirement Req(string type, string checkType, int value = 0, string stringValue = null)
	{
		// Value is boxed as a long, the type Json.Deserialize gives integers, so the requirement
		// sees it as it would in server data.
		return Requirement.Create(new Dictionary<string, object> { { "Type", type }, { "CheckType", checkType }, { "Value", (long)value }, { "StringValue", stringValue } });
	}

	[Fact]
	public void CombatPhaseProgressAndRoundRequirementsReadTheCombatState()
	{
		Engine.Reset();
		Dictionary<string, object> state = new Dictionary<string, object> { { "CurrentPhase", "Siege" }, { "Progress", 0.5 }, { "CurrentRound", 3L } };

		Requirement phase = Req("CombatPhaseRequirement", "==", 0, "Siege");
		Assert.True(phase.Check(state));
		// The phase matches, yet ">=" on a string phase is false: only "==" holds.
		Assert.False(Req("CombatPhaseRequirement", ">=", 0, "Siege").Check(state));
		// A state without CurrentPhase fails the check rather than throwing.
		Assert.False(phase.Check(new Dictionary<string, object>()));

		// Progress 0.5 is below 1, so "<" holds and ">=" does not.
		Assert.True(Req("CombatRequirement", "<", 1).Check(state));
		Assert.False(Req("CombatRequirement", ">=", 1).Check(state));

		Requirement round = Req("CombatRoundRequirement", ">=", 3);
		Assert.True(round.Check(state));
		Assert.False(Req("CombatRoundRequirement", ">", 3).Check(state));
		// A null state fails the check.
		Assert.False(round.Check(null));
		Assert.Equal(0, round.Delta(state));
		Assert.Equal(JB.Loc("requirement_undefined"), round.GetLocalizedString());
	}
}

[Collection("Engine")]
public class PvpCombatTests
{
	/// <summary>
	/// Same as the helper above, plus CounterName, which the counter and stats checks read.
	/// </summary>
	private static Requirement Req(string type, string checkType, int value, string counter = null, string stringValue = null)
	{
		return Requirement.Create(new Dictionary<string, object> { { "Type", type }, { "CheckType", checkType }, { "Value", (long)value }, { "CounterName", counter }, { "StringValue", stringValue } });
	}

	[Fact]
	public void CombatCounterEntryStatsAndTeamRequirementsReadTheRunningCombat()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			CombatManager combat = ServiceLocator.CombatManager;
			ServiceLocator.PvpManager.CombatLog = new PvpBattleLog();
			combat.Init();
			combat.Offense.AddHero("h1", "e_hero_bard", new GameObject("h1"), true, false);
			combat.StartRealtimeCombat();
			CombatEntryComponent bard = combat.GetEntry("h1");
			Dictionary<string, object> extra = new Dictionary<string, object> { { "Entry", bard }, { "HeroData", GameState.Player.Heroes["h1"] } };

			// With one hero added to Offense, the offensive total is 1 and the dead count is still
			// 0.
			Assert.True(Req("CombatCounterRequirement", "==", 1, CombatManager.COUNTER_OFFENSE_HEROES_TOTAL).Check(extra));
			Assert.False(Req("CombatCounterRequirement", ">", 0, CombatManager.COUNTER_OFFENSE_HEROES_DEAD).Check(extra));
			Assert.True(Req("CombatEntryRequirement", "==", 0, null, "e_hero_bard").Check(extra));
			Assert.False(Req("CombatEntryRequirement", "==", 0, null, "e_hero_knight").Check(extra));
			// The bard is at full health at the start, so PercentHp equals 1 and Hp is above 0.
			Assert.True(Req("CombatEntryStatsRequirement", "==", 1, "PercentHp").Check(extra));
			Assert.True(Req("CombatEntryStatsRequirement", ">", 0, "Hp").Check(extra));
			Assert.True(Req("CombatEntryTeamRequirement", "==", 0, null, "Offense").Check(extra));
			Assert.False(Req("CombatEntryTeamRequirement", "==", 0, null, "Defense").Check(extra));
		}
	}
}

[Collection("Engine")]
public class TriggerTests
{
	[Fact]
	public void ATownFixtureComingIntoViewRunsItsTriggersAGrantAndANarration()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			// Brenna's login brings the fixture into view, which runs its triggers with no taps.
			f.StartAs("u2", "t-brenna");
			GameServerFixture.StepUntil(() => ServiceLocator.UIManager.CurrentPopup is QuestNarrationPopup);
			QuestNarrationPopup popup = (QuestNarrationPopup)ServiceLocator.UIManager.CurrentPopup;
			Assert.Equal("Knight", popup.Speaker.text);
			Assert.Equal("The east road leads to the festival. Take this gold for the journey.", popup.Body.text);
			// The grant shows in the player's coin and the counter as soon as the narration is up.
			Assert.Equal(8050, GameState.Player.GetResourceValue("e_resource_coin"));
			Assert.Equal(1, GameState.Player.GetCounterValue("signpost_seen"));
			popup.transform.Find("ContinueButton").gameObject.SendMessage("OnClick");
			// The popup closes on the click itself, with no frames run.
			Assert.True(popup.IsClosed);
		}
	}
}
