/*
 * Logs in through the fixture and checks what the session loads: screen name, session id, wallet,
 * counters, map tiles and the game clock. It also checks that a refused token yields a new
 * account, and that the account survives wiped PlayerPrefs.
 */
using Xunit;

public class LoginTests
{
	[Fact]
	public void StartLogsInLoadsThePlayerAndKeepsServerTime()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			// The server clock runs one day ahead, yet the client's game time must land within
			// five seconds of the server's.
			f.Server.ClockOffsetMs = 24L * 60 * 60 * 1000;
			f.StartAs("u1", "t-aldric");

			Assert.Equal("Aldric", GameState.Authentication.ScreenName);
			Assert.False(string.IsNullOrEmpty(GameState.SessionId));
			Assert.Equal(5200, GameState.Player.GetResourceValue("e_resource_coin"));
			Assert.Equal(4, GameState.Player.GetCounterValue("GuildhallLevel"));
			// The training house f3 stands at (4, 2): its tiles are taken, the one beside them free.
			Assert.True(GameState.Map.IsTileOccupied(5, 3));
			Assert.False(GameState.Map.IsTileOccupied(6, 3));
			Assert.True(GameState.Map.HasBuilding("e_building_house_str_train_base"));
			Assert.InRange(ServiceLocator.time.gameTime - f.Server.Now, -5000, 5000);
		}
	}

	[Fact]
	public void RefusedCredentialsGiveANewAccountThatTheNextStartKeeps()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "wrong-token");
			string newId = GameState.Authentication.PlatformUserId;
			Assert.NotEqual("u1", newId);

			// The account is kept through the external mirror even when PlayerPrefs are wiped.
			UnityEngine.PlayerPrefs.DeleteAll();
			// Object.Destroy takes effect at the end of a frame, so the step below removes the old
			// MainGame before a new one is added.
			UnityEngine.Object.Destroy(ServiceLocator.MainGame.gameObject);
			UnityEngine.Engine.Step();
			// Clearing the player lets the wait tell when the new MainGame's login has loaded one.
			GameState.Player = null;
			new UnityEngine.GameObject("MainGame").AddComponent<MainGame>();
			GameServerFixture.StepUntil(() => GameState.Player != null);
			Assert.Equal(newId, GameState.Authentication.PlatformUserId);
		}
	}
}
