/*
 * Runs two forge jobs from building f7 and buys a reset of the daily tries with gems. It then
 * checks gems, job history and the forge's fuel after a forced sync.
 */
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class JobTests
{
	[Fact]
	public void ForgeJobSpendsFuelAndATryAndAResetForGemsAllKeptAfterALogin()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			Transform town = ((MapScene)ServiceLocator.SceneManager.GetActiveScene()).FixtureContainer.transform;
			GameServerFixture.Tap(town, "f7");
			GameServerFixture.Tap(town, "f7/Menu/Forge");
			JobsPopup jobs = ServiceLocator.UIManager.GetPopup<JobsPopup>();
			Assert.Equal("Tries today: 3/3", jobs.TriesLabel.text);
			GameServerFixture.Tap(jobs, "StartButton");
			JobCompletePopup result = ServiceLocator.UIManager.GetPopup<JobCompletePopup>();
			// The job's result arrives from the server and must be one of the two listed items.
			GameServerFixture.StepUntil(() => result.ResultId != null);
			Assert.Contains(result.ResultId, new[] { "e_item_sword_01", "e_item_helm_01" });
			GameServerFixture.Tap(result, "CloseButton");
			Assert.Equal("Fuel 6 (a job takes 4)", jobs.FuelLabel.text);
			Assert.Equal("Tries today: 2/3", jobs.TriesLabel.text);
			GameServerFixture.Tap(jobs, "StartButton");
			// The second job spends 4 of the 6 fuel left, leaving the 2 that is read at the end.
			GameServerFixture.Tap(ServiceLocator.UIManager.GetPopup<JobCompletePopup>(), "CloseButton");
			// A reset gives the tries back for 10 gems.
			GameServerFixture.Tap(jobs, "ResetButton");
			Assert.Equal("Tries today: 3/3", jobs.TriesLabel.text);
			// 110 gems remain after the 10-gem reset.
			Assert.Equal(110, GameState.Player.GetResourceValue("e_resource_premium"));

			bool synced = false;
			new AdminForceSyncTransaction { SuccessCallback = t => synced = true }.queue();
			GameServerFixture.StepUntil(() => synced);
			Assert.Equal(110, GameState.Player.GetResourceValue("e_resource_premium"));
			// After the reset, the blades job's history reads 0.
			Assert.Equal(0, GameState.Player.CheckJobHistory("e_job_blades"));
			Assert.Equal(2, ServiceLocator.EntityTemplates.getEntityTemplateByName("e_building_forge_01").GetComponent<BuildingEnergyComponent>().GetCurrentValue(GameState.Map.Fixtures["f7"]));
		}
	}
}
