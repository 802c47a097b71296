/*
 * Plays a first PvP battle through taps alone: the town HUD's PvP button, then the army popup's
 * auto-fill and opponent choice, then the fight. It checks that the victory leaves 15 more premium
 * gems and the duelist achievement claimed. A forced sync is awaited before the second StartAs,
 * which starts the game again from the server, so the last three checks read what the server kept,
 * including a PvP match count of 1. Tap sends the click and then runs five frames so its effects
 * land before the next step.
 */
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class AchievementTests
{
	private static void Tap(Component root, string path)
	{
		root.transform.Find(path).gameObject.SendMessage("OnClick");
		for (int i = 0; i < 5; i++) { Engine.Step(); }
	}

	[Fact]
	public void TheFirstBattleCompletesTheDuelistAchievementWhoseRewardTheServerKeeps()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			GameServerFixture.StepUntil(() => Object.FindObjectOfType<TownHUD>() != null);
			ServiceLocator.GameboardCamera = new GameObject("GameboardCamera").AddComponent<tk2dCamera>();
			int gems = GameState.Player.GetResourceValue("e_resource_premium");
			Tap(Object.FindObjectOfType<TownHUD>(), "PvpButton");
			AttackPopup army = null;
			// The popup is taken only once it is also active, so the taps below reach a shown
			// popup.
			GameServerFixture.StepUntil(() => (army = Object.FindObjectOfType<AttackPopup>()) != null && army.gameObject.activeInHierarchy);
			// The battle button answers half a second after the popup opens.
			for (int i = 0; i < 60; i++) { Engine.Step(); }
			Tap(army, "AutoFillButton");
			Tap(army, "SelectOpponentButton");
			GameServerFixture.StepUntil(() => Object.FindObjectOfType<PvpViewOpponentHUD>() != null);
			Tap(Object.FindObjectOfType<PvpViewOpponentHUD>(), "FooterRoot/FightButton");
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
