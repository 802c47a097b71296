using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class MotdTests
{
	[Fact]
	public void LiveMessagesListNewestFirstAndOnlyAutoPopOnesCountAsUnseen()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			// Brenna has seen neither message; her arrival counts and pops the unseen ones.
			f.StartAs("u2", "t-brenna");
			GameServerFixture.StepUntil(() => GameState.Player.GetFlagValue("e_motd_welcome_autopop") > 0);
			MOTDManager motd = new MOTDManager();
			List<DailyMessageComponent> messages = motd.GetAllDailyMessages();
			Assert.Equal(new[] { "motd_news_title", "motd_welcome_title" }, messages.ConvertAll(m => m.Title));
			Assert.Equal(1, GameState.NumberOfOutstandingMOTDs);
			motd.CheckForNewMOTDs();
			Assert.Equal(0, GameState.NumberOfOutstandingMOTDs);
			// The showing is sent to the server before the test ends.
			bool synced = false;
			new AdminForceSyncTransaction { SuccessCallback = t => synced = true }.queue();
			GameServerFixture.StepUntil(() => synced);
		}
	}
}
