using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PvpTests
{
	[Fact]
	public void FindingAnOpponentLoadsTheirTownFromTheServerAndOpensTheBattleMap()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			int coins = GameState.Player.GetResourceValue("e_resource_coin");
			PvpManager pvp = ServiceLocator.PvpManager;
			pvp.FindPvpOpponent(new List<string> { "h1" }, new List<string>(), true);
			GameServerFixture.StepUntil(() => ServiceLocator.SceneManager.ActiveScene == "PvpMapScene");

			Assert.Equal("u2", pvp.OpponentId);
			Assert.Equal("Brenna", pvp.OpponentPlayer.ScreenName);
			Assert.True(pvp.OpponentPlayer.Heroes.ContainsKey("h7"));
			Assert.Same(pvp.OpponentMap, GameState.Map);
			Assert.Equal(coins - 60, GameState.Player.GetResourceValue("e_resource_coin"));
		}
	}
}
