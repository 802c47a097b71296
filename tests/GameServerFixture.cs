using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameServerStandIn;
using UnityEngine;

/// <summary>
/// The server stand-in on a free loopback port, a clean engine, and the game pointed at both.
/// </summary>
public sealed class GameServerFixture : IDisposable
{
	public readonly GameServer Server;

	public GameServerFixture()
	{
		Engine.Reset();
		// The scene's HUD root, which the town's HUD goes under.
		ServiceLocator.HUDUIRoot = new GameObject("UI Root (HUD)");
		// Each test keeps its device files (the external settings mirror) to itself.
		Engine.PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N"));
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		this.Server = GameServer.Start(port);
		GameConstants.BASE_SERVER_URL_OVERRIDE = "http://127.0.0.1:" + port + "/";
	}

	/// <summary>Runs frames until the condition holds (at most about half a minute).</summary>
	public static void StepUntil(Func<bool> done)
	{
		for (int i = 0; i < 6000 && !done(); i++)
		{
			Engine.Step();
			Thread.Sleep(5);
		}
		Xunit.Assert.True(done(), "timed out");
	}

	/// <summary>A tap as the host sends it on a part of a popup (path under it), then a few frames.</summary>
	public static void Tap(Component popup, string path)
	{
		popup.transform.Find(path).gameObject.SendMessage("OnClick");
		for (int i = 0; i < 5; i++)
		{
			Engine.Step();
		}
	}

	/// <summary>Starts the game as the seeded player with this id and token, and waits for the login and the town.</summary>
	public void StartAs(string userId, string token)
	{
		PlayerPrefs.SetString(UserIdentificationManager.ACCOUNT_PLATFORM_USER_ID, userId);
		PlayerPrefs.SetString(UserIdentificationManager.ACCOUNT_AUTH_TOKEN, token);
		GameState.Player = null;
		new GameObject("MainGame").AddComponent<MainGame>();
		StepUntil(() => GameState.Player != null && ServiceLocator.SceneManager?.GetActiveScene() is MapScene);
	}

	public void Dispose()
	{
		this.Server.Stop();
		GameConstants.BASE_SERVER_URL_OVERRIDE = null;
	}
}
