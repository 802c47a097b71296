using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MotdTests
{
	[Fact]
	public void LiveMessagesListNewestFirstAndOnlyAutoPopOnesCountAsUnseen()
	{
		Engine.Reset();
		ServiceLocator.time = new GameTime();
		ServiceLocator.time.updateTimers();
		ServiceLocator.time.serverAbsoluteTimeInMilliseconds = 200000000000;
		ServiceLocator.time.updateTimers();
		MainGame.LoadGameData();
		ServiceLocator.persistence = new PersistenceManager();
		GameState.Player = new Player();
		GameState.Player.loadFromServerData(new Dictionary<string, object> { { "HasCompletedFTUE", true } });

		MOTDManager motd = new MOTDManager();
		List<DailyMessageComponent> messages = motd.GetAllDailyMessages();
		Assert.Equal(new[] { "motd_news_title", "motd_welcome_title" }, messages.ConvertAll(m => m.Title));
		motd.CheckForNewMOTDs();
		Assert.Equal(1, GameState.NumberOfOutstandingMOTDs);
		messages[1].RecordImpression();
		motd.CheckForNewMOTDs();
		Assert.Equal(0, GameState.NumberOfOutstandingMOTDs);
	}
}
