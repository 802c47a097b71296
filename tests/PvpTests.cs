using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PvpTests
{
	[Fact]
	public void PvpBattleIsFoughtAndEndsInTheDefendersBattleLogAndTheLeaderboard()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			ServiceLocator.GameboardCamera = new GameObject("GameboardCamera").AddComponent<tk2dCamera>();
			int coins = GameState.Player.GetResourceValue("e_resource_coin");
			PvpManager pvp = ServiceLocator.PvpManager;
			pvp.AttackUnits = new Dictionary<string, int>();
			pvp.AttackUnitData = new Dictionary<string, EntityPersistentData>();
			pvp.FindPvpOpponent(new List<string> { "h1" }, new List<string>(), true);
			GameServerFixture.StepUntil(() => Object.FindObjectOfType<PvpViewOpponentHUD>() != null);
			Assert.Equal("Brenna", pvp.OpponentPlayer.ScreenName);
			Assert.Equal(coins - 60, GameState.Player.GetResourceValue("e_resource_coin"));

			// Brenna's knight (level 8) holds her watchtower against Aldric's bard (level 6).
			Object.FindObjectOfType<PvpViewOpponentHUD>().OnFightClick();
			GameServerFixture.StepUntil(() => Object.FindObjectOfType<PvpVictoryPopup>() != null);
			Assert.False(pvp.IsVictorious);
			Assert.Equal(0, ServiceLocator.CombatManager.CurrentRound.GetHealth("h1"));
			// The finish was queued as the battle ended: let it reach the server before the next login.
			for (int i = 0; i < 60; i++) { Engine.Step(); System.Threading.Thread.Sleep(5); }

			f.StartAs("u2", "t-brenna");
			PvpBattleResult battle = Assert.Single(GameState.Player.DefenseHistory);
			Assert.Equal("Aldric", battle.AttackerName);
			Assert.True(battle.WasDefended);
			ServiceLocator.PvpManager.GetPvpLeaderboard();
			GameServerFixture.StepUntil(() => ServiceLocator.PvpManager.LeaderboardTop.Count > 0);
			PlayerSocial top = ServiceLocator.PvpManager.LeaderboardTop[0];
			Assert.Equal("Brenna", top.ScreenName);
			Assert.Equal(450 + battle.DefenderTrophyDelta, top.Trophies);
		}
	}
}
