using UnityEngine;
using Xunit;

[Collection("Engine")]
public class RecruitTests
{
	[Fact]
	public void RecruitAgainSpendsTheCostAndTheServerKeepsTheRecruit()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u4", "t-dorran");
			GameServerFixture.StepUntil(() => ServiceLocator.SceneManager.GetActiveScene() is MapScene);
			InteractionController portal = ((MapScene)ServiceLocator.SceneManager.GetActiveScene()).FixtureControllers.Find(ic => ic.EntityId == "f12");
			RecruitAgainPopup again = ServiceLocator.UIManager.OpenPopupImmediate<RecruitAgainPopup>("RecruitAgainPopup", true);
			again.Init(portal, "h9", "h10");
			again.OnRecruitAgainClicked();
			Assert.Equal(700, GameState.Player.GetResourceValue("e_resource_coin"));
			Assert.Equal(300, GameState.Player.GetResourceValue("e_resource_food"));
			EntityPersistentData building = portal.Data;
			GameServerFixture.StepUntil(() => building.Recruitment.HeroResult != null);
			string recruit = building.Recruitment.HeroResult.EntityId;
			Assert.Contains(building.Recruitment.HeroResult.EntityTemplateId, new[] { "e_hero_bard", "e_hero_knight" });
			Assert.InRange(ServiceLocator.EntityTemplates.getEntityTemplateByName("e_building_portal_01").GetComponent<RecruitmentComponent>().GetTimeRemaining(building), 3590, 3600);
			Assert.False(ServiceLocator.RecruitmentManager.StartRecruiting(portal, new[] { "h9", "h10" }));

			bool synced = false;
			new AdminForceSyncTransaction { SuccessCallback = t => synced = true }.queue();
			GameServerFixture.StepUntil(() => synced);
			Assert.Equal(700, GameState.Player.GetResourceValue("e_resource_coin"));
			Assert.True(GameState.Player.IsHeroRecruiting(recruit));
		}
	}
}
