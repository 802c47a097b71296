using Xunit;

public class TransactionTests
{
	[Fact]
	public void QueuedTransactionIsAnsweredAndItsCallbackRuns()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			AdminFindScreenNameTransaction found = null;
			new AdminFindScreenNameTransaction("brenna") { SuccessCallback = t => found = (AdminFindScreenNameTransaction)t }.queue();
			GameServerFixture.StepUntil(() => found != null);

			Assert.True(found.Found);
			Assert.Equal("u2", found.UserId);
		}
	}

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

	[Fact]
	public void GrantedResourceShowsInTheNextLogin()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			bool done = false;
			new AdminGrantResourceTransaction("e_resource_coin", 300) { SuccessCallback = t => done = true }.queue();
			GameServerFixture.StepUntil(() => done);

			GameState.Player = null;
			LoginManager.Login();
			GameServerFixture.StepUntil(() => GameState.Player != null);
			Assert.Equal(5500, GameState.Player.GetResourceValue("e_resource_coin"));
		}
	}
}
