/*
 * RunOption signs in, sends the dev environment and syncs the HUD so the dev settings button can
 * be tapped. It then waits for the developer popup to list the named option and taps it. Each test
 * clears the static dev panel flag in a finally block, so that later tests in the same process
 * start with the panel off. The tests check a premium grant that survives a new login, a scripted
 * tour that selects the guild hall, shows a fly-up and sets its counter, and a switch of identity
 * by screen name.
 */
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class DeveloperPanelTests
{
	// Signs in as Aldric with what ./play sends for ENVIRONMENT=dev DEV_PANEL=1, and taps the
	// panel's option row.
	private static void RunOption(GameServerFixture f, string option)
	{
		f.StartAs("u1", "t-aldric");
		GameServerFixture.StepUntil(() => Object.FindObjectOfType<TownHUD>() != null);
		ServiceLocator.ExternalInterface.ReceiveEnvironment("{\"ENVIRONMENT\": \"dev\", \"ENABLE_DEV_PANEL\": true}");
		TownHUD hud = Object.FindObjectOfType<TownHUD>();
		// The HUD is synced after the environment arrives and before its dev settings button is
		// tapped.
		hud.SyncHUD(true);
		hud.transform.Find("DevSettingsButton").gameObject.SendMessage("OnClick");
		// The row is looked up under the scroll panel, so the wait covers both the popup and the
		// listing of its options.
		GameServerFixture.StepUntil(() => DeveloperPopup.Instance != null && DeveloperPopup.Instance.ScrollPanel.transform.Find(option) != null);
		DeveloperPopup.Instance.ScrollPanel.transform.Find(option).gameObject.SendMessage("OnClick");
	}

	[Fact]
	public void InTheDevEnvironmentThePanelOpensFromTheHudAndItsGrantIsKept()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			try
			{
				RunOption(f, "Dev_AddDiamonds");
				Assert.Equal(10120, GameState.Player.GetResourceValue("e_resource_premium"));
				bool synced = false;
				new AdminForceSyncTransaction { SuccessCallback = t => synced = true }.queue();
				GameServerFixture.StepUntil(() => synced);

				f.StartAs("u1", "t-aldric");
				Assert.Equal(10120, GameState.Player.GetResourceValue("e_resource_premium"));
			}
			finally
			{
				GameConstants.ENABLE_DEV_PANEL = false;
			}
		}
	}

	[Fact]
	public void TheTestNarrativeStartsAScriptWhoseHooksRunInTurnAndThenEndIt()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			try
			{
				RunOption(f, "Dev_Narrative");
				GameServerFixture.StepUntil(() => ServiceLocator.UIManager.CurrentPopup is QuestNarrationPopup);
				Assert.Equal("e_uxscript_tour", ServiceLocator.UIHookManager.CurrentScriptEtID);
				// The tour selects the guild hall fixture, which is found by its template id among
				// the scene's controllers.
				InteractionController hall = ((MapScene)ServiceLocator.SceneManager.GetActiveScene()).FixtureControllers.Find(ic => ic.EntityTemplateId == "e_building_guildhall");
				Assert.True(hall.IsSelected);
				GameServerFixture.StepUntil(() => Object.FindObjectOfType<FlyupTextBehavior>() != null);
				Assert.Equal("That is your guild hall", Object.FindObjectOfType<FlyupTextBehavior>().GetComponentInChildren<UILabel>().text);
				// The counter is checked only once no hook is left running.
				GameServerFixture.StepUntil(() => !ServiceLocator.UIHookManager.IsRunningHook());
				Assert.Equal(1, GameState.Player.GetCounterValue("tour_done"));
			}
			finally
			{
				GameConstants.ENABLE_DEV_PANEL = false;
			}
		}
	}

	[Fact]
	public void AssumeIdentityWithATypedScreenNameRestartsWithThatPlayersAccount()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			try
			{
				RunOption(f, "Dev_AssumeIdentity");
				FindOpponentPopup popup = null;
				GameServerFixture.StepUntil(() => (popup = ServiceLocator.UIManager.GetPopup<FindOpponentPopup>()) != null);
				// Typed as the host types: each new value runs the field's change event, return submits.
				popup.NameField.value = "Bre";
				// Three letters leave the confirm button disabled.
				Assert.False(popup.ConfirmButton.isEnabled);
				popup.NameField.value = "Brenna";
				popup.NameField.Submit();
				GameServerFixture.Tap(popup, "ConfirmButton");
				// A null player marks the start of the restart.
				GameServerFixture.StepUntil(() => GameState.Player == null);
				// The restart's login signs in with the found player's credentials.
				Assert.Equal("u2", ServiceLocator.userIdManager.UserId);
				Assert.Equal("t-brenna", ServiceLocator.userIdManager.AuthToken);
			}
			finally
			{
				GameConstants.ENABLE_DEV_PANEL = false;
			}
		}
	}
}
