using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Logs in to the game server as the stored account (a new one when there is none or the server
/// refuses it), then loads the player, the map and the server time from the reply, keeps the
/// session and fires GameState.OnStateLoaded.
/// </summary>
public class LoginManager
{
	public static void Login(Callback onLoggedIn = null)
	{
		Login(onLoggedIn, true);
	}

	private static void Login(Callback onLoggedIn, bool useStoredAccount)
	{
		UserIdentificationManager ids = ServiceLocator.userIdManager;
		JSONHTTPRequest request = new JSONHTTPRequest(GameConstants.BASE_SERVER_URL + "login");
		request.IsPost = true;
		request.addParam("UserId", useStoredAccount ? ids.UserId ?? string.Empty : string.Empty);
		request.addParam("AuthToken", useStoredAccount ? ids.AuthToken ?? string.Empty : string.Empty);
		request.addParam("DeviceId", GameConstants.deviceUniqueIdentifier);
		request.addParam("AppVersion", GameConstants.APP_VERSION);
		request.OnSuccess += (HTTPRequest r) => OnReply(request.JSONData, onLoggedIn, useStoredAccount);
		request.OnError += (HTTPRequest r) => GameLog.error("Login failed: " + r.Error);
		request.Perform();
	}

	private static void OnReply(Dictionary<string, object> reply, Callback onLoggedIn, bool usedStoredAccount)
	{
		if (reply == null || reply.SafeGetString("status") != "ok")
		{
			string error = reply == null ? "no reply" : reply.SafeGetString("error");
			GameLog.error("Login refused: " + error);
			// Stored credentials the server no longer knows give way to a new account.
			if (usedStoredAccount)
			{
				Login(onLoggedIn, false);
			}
			return;
		}
		GameState.SessionId = reply.SafeGetString("sessionId");
		Authentication auth = GameState.Authentication;
		auth.PlatformUserId = reply.SafeGetString("userId");
		auth.AccountId = auth.PlatformUserId;
		auth.AuthenticationToken = reply.SafeGetString("authToken");
		auth.ScreenName = reply.SafeGetString("screenName");
		auth.DeviceId = GameConstants.deviceUniqueIdentifier;
		ServiceLocator.userIdManager.recordAccountCredentials(auth.PlatformUserId, auth.AuthenticationToken);
		// The player's experiment values, read as the player and its templates load.
		ServiceLocator.Experiments.loadExperimentData(reply.GetSubtree("experiments"));
		BaseTransaction.ApplyServerState(reply);
		GameLog.info("Logged in as " + auth.ScreenName + " (" + auth.PlatformUserId + ")");
		if (GameState.OnStateLoaded != null)
		{
			GameState.OnStateLoaded();
		}
		if (onLoggedIn != null)
		{
			onLoggedIn();
		}
	}
}
