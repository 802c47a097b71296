/*
 * Logs in as Dorran, whose first arrival opens the daily bonus popup. The first test claims day 1
 * with the popup's button, which raises coin from 1000 to 1100, and checks that a second claim the
 * same day gives null. It then checks that the next login neither reopens the popup nor pays
 * again. The second test moves the server clock one day ahead and syncs. It checks that the next
 * claim is the day 2 hero and that, after a new login, the player owns a level 3 rogue and two
 * claimed days.
 */
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class DailyBonusTests
{
	[Fact]
	public void TheBonusOnArrivalIsClaimedOnceADayAndTheServerKeepsIt()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u4", "t-dorran");
			DailyBonusPopup popup = null;
			GameServerFixture.StepUntil(() => (popup = ServiceLocator.UIManager.GetPopup<DailyBonusPopup>()) != null);
			// The ">" marks today's row; the other rows are indented by two spaces.
			Assert.Equal("> Day 1: 100 Gold\n  Day 2: Rogue (level 3)\n  Day 3: 5 Gems", popup.ScheduleLabel.text);
			Assert.Equal("100 Gold", popup.TodayLabel.text);
			popup.transform.Find("ClaimButton").gameObject.SendMessage("OnClick");
			Assert.Equal(1100, GameState.Player.GetResourceValue("e_resource_coin"));
			// The HUD label catches up only after frames run, and shows the amount with a
			// thousands separator.
			GameServerFixture.StepUntil(() => ServiceLocator.UIManager.TownHUD.CoinLabel.text == "1,100");
			Assert.Null(ServiceLocator.DailyBonusManager.ClaimToday());
			bool synced = false;
			new AdminForceSyncTransaction { SuccessCallback = t => synced = true }.queue();
			GameServerFixture.StepUntil(() => synced);

			// Back the same day: the claim is kept and the bonus doesn't show again.
			f.StartAs("u4", "t-dorran");
			// Thirty frames give the popup time to show if it were going to.
			for (int i = 0; i < 30; i++) { Engine.Step(); }
			Assert.Null(ServiceLocator.UIManager.GetPopup<DailyBonusPopup>());
			Assert.Equal(1100, GameState.Player.GetResourceValue("e_resource_coin"));
			Assert.Equal(1, ServiceLocator.DailyBonusManager.TodayIndex());
		}
	}

	[Fact]
	public void NextDaysBonusIsANewHeroAtItsStartingLevel()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u4", "t-dorran");
			bool claimed = false;
			ServiceLocator.DailyBonusManager.ClaimToday();
			new AdminForceSyncTransaction { SuccessCallback = t => claimed = true }.queue();
			GameServerFixture.StepUntil(() => claimed);
			// A day later by the server's clock, which the next sync brings to the client.
			f.Server.ClockOffsetMs = 86400000;
			bool synced = false;
			new AdminForceSyncTransaction { SuccessCallback = t => synced = true }.queue();
			GameServerFixture.StepUntil(() => synced);
			// The schedule's day 2 entry is the rogue, so this claim is a hero.
			Assert.True(ServiceLocator.DailyBonusManager.ClaimToday().IsHero());

			f.StartAs("u4", "t-dorran");
			// Exactly one hero of that template must exist, and Assert.Single returns it.
			EntityPersistentData hero = Assert.Single(GameState.Player.Heroes.Values, h => h.EntityTemplateId == "e_hero_rogue_female");
			Assert.Equal("Level 3 Rogue", hero.GetLevelLabel());
			Assert.Equal(2, GameState.Player.GetCounterValue(DailyBonusManager.DAYS_CLAIMED));
		}
	}
}
