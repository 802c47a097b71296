using UnityEngine;
using Xunit;

[Collection("Engine")]
public class JobTests
{
	[Fact]
	public void ForgeJobSpendsFuelCountsATryAndGrantsTheRolledItem()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			GameServerFixture.StepUntil(() => ServiceLocator.SceneManager.GetActiveScene() is MapScene);
			// Opened for an item, the forge shows the job that can award it.
			Assert.True(ServiceLocator.JobManager.ShowJobsPopup("e_item_helm_01"));
			JobsPopup jobs = ServiceLocator.UIManager.GetPopup<JobsPopup>();
			Assert.Equal("e_job_blades", jobs.CurrentJob);
			Assert.Equal("Tries today: 3/3", jobs.TriesLabel.text);
			jobs.OnStartClick();
			JobCompletePopup result = ServiceLocator.UIManager.GetPopup<JobCompletePopup>();
			GameServerFixture.StepUntil(() => result.ResultId != null);
			Assert.Contains(result.ResultId, new[] { "e_item_sword_01", "e_item_helm_01" });
			double stock = GameState.Player.GetResourceValue(result.ResultId);
			Assert.Equal("Fuel 6 (a job takes 4)", jobs.FuelLabel.text);
			Assert.Equal("Tries today: 2/3", jobs.TriesLabel.text);

			bool synced = false;
			new AdminForceSyncTransaction { SuccessCallback = t => synced = true }.queue();
			GameServerFixture.StepUntil(() => synced);
			Assert.Equal(stock, GameState.Player.GetResourceValue(result.ResultId));
			Assert.Equal(1, GameState.Player.CheckJobHistory("e_job_blades"));
		}
	}
}
