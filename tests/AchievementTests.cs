using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class AchievementTests
{
	[Fact]
	public void TheFirstBattleCompletesTheDuelistAchievementWhoseRewardTheServerKeeps()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			ServiceLocator.GameboardCamera = new GameObject("GameboardCamera").AddComponent<tk2dCamera>();
			int gems = GameState.Player.GetResourceValue("e_resource_premium");
			PvpManager pvp = ServiceLocator.PvpManager;
			pvp.AttackUnits = new Dictionary<string, int>();
			pvp.AttackUnitData = new Dictionary<string, EntityPersistentData>();
			pvp.FindPvpOpponent(new List<string> { "h1" }, new List<string>(), true);
			GameServerFixture.StepUntil(() => Object.FindObjectOfType<PvpViewOpponentHUD>() != null);
			Object.FindObjectOfType<PvpViewOpponentHUD>().OnFightClick();
			GameServerFixture.StepUntil(() => Object.FindObjectOfType<PvpVictoryPopup>() != null);
			Assert.Equal(gems + 15, GameState.Player.GetResourceValue("e_resource_premium"));
			Assert.Contains("e_achievement_duelist_1", GameState.Player.AchievementsClaimed);
			bool synced = false;
			new AdminForceSyncTransaction { SuccessCallback = t => synced = true }.queue();
			GameServerFixture.StepUntil(() => synced);

			f.StartAs("u1", "t-aldric");
			Assert.Equal(gems + 15, GameState.Player.GetResourceValue("e_resource_premium"));
			Assert.Equal(1, GameState.Player.GetPlayerHistoryValue(AchievementManager.PVP_MATCH));
			Assert.Contains("e_achievement_duelist_1", GameState.Player.AchievementsClaimed);
		}
	}
}
