using UnityEngine;
using Xunit;

[Collection("Engine")]
public class DeveloperPanelTests
{
	[Fact]
	public void InTheDevEnvironmentThePanelOpensFromTheHudAndItsGrantIsKept()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			try
			{
				f.StartAs("u1", "t-aldric");
				GameServerFixture.StepUntil(() => Object.FindObjectOfType<TownHUD>() != null);
				// What ./play sends with ENVIRONMENT=dev DEV_PANEL=1.
				ServiceLocator.ExternalInterface.ReceiveEnvironment("{\"ENVIRONMENT\": \"dev\", \"ENABLE_DEV_PANEL\": true}");
				TownHUD hud = Object.FindObjectOfType<TownHUD>();
				hud.SyncHUD(true);
				double gems = GameState.Player.GetResourceValue("e_resource_premium");
				hud.transform.Find("DevSettingsButton").gameObject.SendMessage("OnClick");
				GameServerFixture.StepUntil(() => DeveloperPopup.Instance != null && DeveloperPopup.Instance.ScrollPanel.transform.Find("Dev_AddDiamonds") != null);
				DeveloperPopup.Instance.ScrollPanel.transform.Find("Dev_AddDiamonds").gameObject.SendMessage("OnClick");
				Assert.Equal(gems + 10000, GameState.Player.GetResourceValue("e_resource_premium"));
				bool synced = false;
				new AdminForceSyncTransaction { SuccessCallback = t => synced = true }.queue();
				GameServerFixture.StepUntil(() => synced);

				f.StartAs("u1", "t-aldric");
				Assert.Equal(gems + 10000, GameState.Player.GetResourceValue("e_resource_premium"));
			}
			finally
			{
				GameConstants.ENABLE_DEV_PANEL = false;
			}
		}
	}
}
