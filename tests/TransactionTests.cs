/*
 * Queues a finish-combat transaction while no combat is under way and waits for its error
 * callback: the server's error text reaches ErrorMessage and the success callback does not run.
 */
using Xunit;

public class TransactionTests
{
	[Fact]
	public void ErrorReplyReachesErrorMessageAndNotTheSuccessCallback()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			bool succeeded = false;
			BaseTransaction failed = null;
			FinishCombatTransaction finish = new FinishCombatTransaction(true);
			finish.SuccessCallback = t => succeeded = true;
			finish.ErrorCallback = t => failed = t;
			finish.queue();
			GameServerFixture.StepUntil(() => failed != null);

			Assert.False(succeeded);
			Assert.Equal("No combat in progress", finish.ErrorMessage);
		}
	}
}
