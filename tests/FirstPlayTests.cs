/*
 * Signs up a new account and goes through the first-play flow. It picks each of the six hero kinds
 * in turn, going back to the picker between picks, so the last pick, the female rogue, is kept. An
 * empty name leaves the naming popup open, while a real name closes it, leaves one hero and opens
 * the town. After a forced sync, a login with the credentials the game now holds must keep the
 * finished first play, the hero and its name, and the unlocked counter, and must show the daily
 * bonus.
 */
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class FirstPlayTests
{
	[Fact]
	public void NewAccountPicksEachKindOfHeroAndNamesItAndTheServerKeepsIt()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("new", "none");
			FTUEHeroSelectPopup picker = null;
			GameServerFixture.StepUntil(() => (picker = ServiceLocator.UIManager.GetPopup<FTUEHeroSelectPopup>()) != null);
			FTUENameHeroPopup naming = null;
			// Every kind can be picked; starting over opens the picker again.
			foreach (string root in new[] { "FighterMaleRoot", "FighterFemaleRoot", "MagicianMaleRoot", "MagicianFemaleRoot", "RogueMaleRoot", "RogueFemaleRoot" })
			{
				// The first pass has no naming popup yet, so the picker is used directly.
				if (naming != null)
				{
					GameServerFixture.Tap(naming, "StartOverButton");
					GameServerFixture.StepUntil(() => (picker = ServiceLocator.UIManager.GetPopup<FTUEHeroSelectPopup>()) != null);
				}
				GameServerFixture.Tap(picker, root);
				GameServerFixture.StepUntil(() => (naming = ServiceLocator.UIManager.GetPopup<FTUENameHeroPopup>()) != null && naming.gameObject.activeInHierarchy);
			}
			// RogueFemaleRoot was the last kind picked, so the class reads Rogue.
			Assert.Equal("Rogue", naming.ClassText.text);
			naming.NameField.value = string.Empty;
			GameServerFixture.Tap(naming, "ProcessButton");
			Assert.False(naming.IsClosed);
			naming.NameField.value = "Vela Thorne";
			GameServerFixture.Tap(naming, "ProcessButton");
			Assert.True(naming.IsClosed);
			Assert.Single(GameState.Player.Heroes);
			// First play ends with the hero: the town opens up and the hero walks in it.
			Assert.True(ServiceLocator.UIManager.TownHUD.ShopButton.gameObject.activeSelf);
			Assert.True(((MapScene)ServiceLocator.SceneManager.GetActiveScene()).Rigs.ActiveRigs.ContainsKey(GameState.Player.InitialHero));

			// The next login keeps all of it, and its arrival brings the daily bonus.
			bool synced = false;
			new AdminForceSyncTransaction { SuccessCallback = t => synced = true }.queue();
			GameServerFixture.StepUntil(() => synced);
			// The "new" account received its real id and token during sign-up, so they are read
			// back from the id manager.
			f.StartAs(ServiceLocator.userIdManager.UserId, ServiceLocator.userIdManager.AuthToken);
			Assert.True(GameState.Player.HasCompletedFTUE);
			Assert.NotNull(ServiceLocator.UIManager.GetPopup<DailyBonusPopup>());
			EntityPersistentData hero = GameState.Player.Heroes[GameState.Player.InitialHero];
			Assert.Equal("e_player_rogue_female", hero.EntityTemplateId);
			Assert.Equal("Vela Thorne", hero.Stats.CustomName);
			Assert.Equal(1, GameState.Player.GetCounterValue("HouseOfAgilityUnlocked"));
		}
	}
}
