/*
 * Checks that an error logged by the game, and an exception passed to the engine as uncaught,
 * reach the server's log within a few frames. The error's batch carries the player's screen name
 * and the session id.
 */
using System.Linq;
using Xunit;

public class GameLogTests
{
	[Fact]
	public void ErrorsAreUploadedInABatchToTheServerLog()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			GameLog.error("the bridge collapsed");
			GameServerFixture.StepUntil(() => f.Server.Logs.Any(l => l["Messages"].Contains("the bridge collapsed")));

			var batch = f.Server.Logs.Last();
			Assert.Equal("Aldric", batch["Screenname"]);
			Assert.Equal(GameState.SessionId, batch["SessionId"]);
		}
	}

	[Fact]
	public void AnUncaughtExceptionIsInTheNextLogUpload()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			// What the engine does with an exception that game code leaves uncaught.
			UnityEngine.Debug.LogException(new System.InvalidOperationException("the gate jammed"));
			// Uncaught exceptions arrive with a fixed prefix followed by the type name and
			// message.
			GameServerFixture.StepUntil(() => f.Server.Logs.Any(l => l["Messages"].Contains("[UNCAUGHT CLIENT EXCEPTION] InvalidOperationException: the gate jammed")));
		}
	}
}
