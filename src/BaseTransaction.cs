using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One request to the game server. A transaction sends its type name and the arguments it was
/// given; the queue posts them one at a time. On the reply the server time is kept, the player
/// and map are replaced when the reply carries them, the subclass reads its results and then
/// SuccessCallback runs. An error reply sets ErrorMessage and runs ErrorCallback instead.
/// </summary>
public class BaseTransaction
{
	public TransactionSuccessHandler SuccessCallback;
	public TransactionSuccessHandler ErrorCallback;
	public string ErrorMessage;
	public Dictionary<string, object> ResultsRaw;

	// Results shared by several transactions.
	public string Result;
	public bool Found;
	public string UserId;
	public string ScreenName;

	protected Dictionary<string, object> Args = new Dictionary<string, object>();

	public void queue()
	{
		TransactionQueue.Instance.Add(this);
	}

	public string ToJSON()
	{
		Dictionary<string, object> request = new Dictionary<string, object>();
		request["Type"] = this.GetType().Name;
		request["SessionId"] = GameState.SessionId;
		request["UserId"] = GameState.Authentication.PlatformUserId;
		request["Args"] = this.Args;
		return Json.Serialize(request);
	}

	/// <summary>
	/// A missing reply (the request failed) counts as an error with the request's error text.
	/// </summary>
	public void HandleReply(Dictionary<string, object> reply, string requestError)
	{
		if (reply == null)
		{
			this.Fail(requestError ?? "No reply");
			return;
		}
		ApplyServerState(reply);
		if (reply.SafeGetString("status") != "ok")
		{
			this.Fail(reply.SafeGetString("error", "Unknown error"));
			return;
		}
		this.ResultsRaw = reply.GetSubtree("result") ?? new Dictionary<string, object>();
		this.Result = this.ResultsRaw.SafeGetString("Result");
		this.OnResults();
		if (this.SuccessCallback != null)
		{
			this.SuccessCallback(this);
		}
	}

	/// <summary>Reads this transaction's fields from ResultsRaw, before SuccessCallback.</summary>
	protected virtual void OnResults()
	{
	}

	private void Fail(string message)
	{
		this.ErrorMessage = message;
		GameLog.warn(this.GetType().Name + " failed: " + message);
		if (this.ErrorCallback != null)
		{
			this.ErrorCallback(this);
		}
	}

	/// <summary>
	/// Keeps the server's clock from any reply and replaces the player and map when it carries
	/// them (login, syncs).
	/// </summary>
	public static void ApplyServerState(Dictionary<string, object> reply)
	{
		if (reply.ContainsKey("serverTime") && ServiceLocator.time != null)
		{
			// updateTimers first, so the sync point is the client clock of this reply.
			ServiceLocator.time.updateTimers();
			ServiceLocator.time.serverAbsoluteTimeInMilliseconds = Convert.ToDouble(reply["serverTime"]);
			ServiceLocator.time.updateTimers();
		}
		Dictionary<string, object> playerData = reply.GetSubtree("player");
		if (playerData != null)
		{
			Player player = new Player();
			player.loadFromServerData(playerData);
			GameState.Player = player;
		}
		Dictionary<string, object> mapData = reply.GetSubtree("map");
		if (mapData != null)
		{
			Map map = new Map();
			map.loadFromServerData(mapData);
			GameState.Map = map;
			GameState.PlayerMap = map;
		}
		// The login carries the inbox; the inbox transactions answer with it in their result.
		Dictionary<string, object> result = reply.GetSubtree("result");
		List<object> inbox = reply.ContainsKey("inbox") ? reply["inbox"] as List<object>
			: result != null && result.ContainsKey("Inbox") ? result["Inbox"] as List<object> : null;
		if (inbox != null && ServiceLocator.Inbox != null)
		{
			ServiceLocator.Inbox.Load(inbox);
		}
	}
}
