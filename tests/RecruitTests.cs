/*
 * Collects a finished hero recruit from its town building, names it, and starts the same recruit
 * again. A sync then checks that the server kept the name, the coins spent and the new recruit.
 */
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class RecruitTests
{
	[Fact]
	public void FinishedRecruitIsCollectedNamedAndRecruitedAgainAndTheServerKeepsIt()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u3", "t-corwin");
			// Buildings are children of the map scene's fixture container and are named by entity
			// id, so taps and Find use ids such as f20.
			Transform town = ((MapScene)ServiceLocator.SceneManager.GetActiveScene()).FixtureContainer.transform;
			Assert.True(GameState.Player.IsHeroRecruiting("h20"));
			GameServerFixture.Tap(town, "f20");
			Assert.Equal("Collect hero", town.Find("f20/Menu/Recruitment").GetComponent<UILabel>().text);
			GameServerFixture.Tap(town, "f20/Menu/Recruitment");
			Assert.False(GameState.Player.IsHeroRecruiting("h20"));

			// The new hero is shown and named (an empty name is refused).
			RecruitSuccessPopup success = ServiceLocator.UIManager.GetPopup<RecruitSuccessPopup>();
			GameServerFixture.Tap(success, "NameButton");
			NameHeroPopup naming = ServiceLocator.UIManager.GetPopup<NameHeroPopup>();
			naming.NameField.value = string.Empty;
			GameServerFixture.Tap(naming, "OkButton");
			// With an empty name, OK leaves the naming popup open; only a non-empty name closes it
			// and reaches the success popup's label.
			Assert.False(naming.IsClosed);
			naming.NameField.value = "Garrick";
			GameServerFixture.Tap(naming, "OkButton");
			Assert.Equal("Garrick", success.NameLabel.text);
			GameServerFixture.Tap(success, "CloseButton");

			// Then the same two heroes recruit again.
			RecruitAgainPopup again = ServiceLocator.UIManager.GetPopup<RecruitAgainPopup>();
			GameServerFixture.Tap(again, "RecruitButton");
			// The client's coin balance drops to 2700 at once; the sync below shows the server
			// holds the same value.
			Assert.Equal(2700, GameState.Player.GetResourceValue("e_resource_coin"));

			bool synced = false;
			new AdminForceSyncTransaction { SuccessCallback = t => synced = true }.queue();
			GameServerFixture.StepUntil(() => synced);
			Assert.Equal("Garrick", GameState.Player.Heroes["h22"].Stats.CustomName);
			Assert.Equal(2700, GameState.Player.GetResourceValue("e_resource_coin"));
			Assert.True(GameState.Player.IsHeroRecruiting("h20"));
			Assert.NotNull(GameState.Map.Fixtures["f20"].Recruitment.HeroResult);
		}
	}
}
