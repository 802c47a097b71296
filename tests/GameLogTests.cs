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
}
