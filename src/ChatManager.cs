using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The player's chat (ServiceLocator.Chat): the channels the chat server lets the player join
/// (Global, and the guild's channel, by the name Alliance, while the player is in a guild), each
/// channel's messages as the server relays them between players, and the chat view over the town.
/// The server is asked at the game server's "chat" path: "connect" gives the channels, "send"
/// posts a message and "fetch" gives the messages after the newest one held.
/// </summary>
public class ChatManager
{
	public const string GUILD_CHANNEL = "Alliance";
	public const string VIEW_PREFAB = "ChatView";

	public ChatConfiguration ChatConfiguration = new ChatConfiguration();
	public Dictionary<string, List<ChatMessage>> History = new Dictionary<string, List<ChatMessage>>();
	public ChatView View;

	public ChatManager()
	{
		this.Reconnect();
		GameState.OnStateLoaded += this.Reconnect;
	}

	/// <summary>Starts over from the default channel and the player's guild, then takes the channels the server gives.</summary>
	public void Reconnect()
	{
		this.ChatConfiguration.DoInitialConfiguration();
		this.History.Clear();
		this.OnGuildStateUpdated();
		if (GameState.SessionId != null)
		{
			this.Request("connect", null, null, null, (Dictionary<string, object> reply) => {
				this.ChatConfiguration.loadFromServerData(reply.GetSubtree("Config"));
				this.OnGuildStateUpdated();
				this.Refresh();
			});
		}
	}

	public void ShowView()
	{
		if (this.View == null && ServiceLocator.UIManager.UIRoot != null)
		{
			this.View = NGUITools.AddChild(ServiceLocator.UIManager.UIRoot, ServiceLocator.ResourceCache.LoadPrefab(VIEW_PREFAB)).GetComponent<ChatView>();
		}
		if (this.View != null)
		{
			this.View.gameObject.SetActive(true);
			this.View.Render();
		}
	}

	public void HideView()
	{
		if (this.View != null)
		{
			this.View.gameObject.SetActive(false);
		}
	}

	/// <summary>Joins or leaves the guild channel as the player's guild now says.</summary>
	public void OnGuildStateUpdated()
	{
		Guild guild = GameState.Player == null ? null : GameState.Player.Guild;
		if (guild == null)
		{
			this.LeaveGuildChat();
		}
		else
		{
			this.JoinGuildChat(guild.RealTimeChannel);
		}
	}

	public void JoinGuildChat(string channelId)
	{
		ChannelConfiguration channel;
		if (this.ChatConfiguration.ChannelByName.TryGetValue(GUILD_CHANNEL, out channel))
		{
			if (channel.ChannelId == channelId)
			{
				return;
			}
			this.LeaveGuildChat();
		}
		channel = new ChannelConfiguration();
		channel.ChannelName = GUILD_CHANNEL;
		channel.ChannelId = channelId ?? GUILD_CHANNEL;
		this.ChatConfiguration.JoinedChannels.Add(channel);
		this.ChatConfiguration.ChannelByName[channel.ChannelName] = channel;
		this.ChatConfiguration.ChannelById[channel.ChannelId] = channel;
		this.Refresh();
	}

	public void LeaveGuildChat()
	{
		ChannelConfiguration channel;
		if (this.ChatConfiguration.ChannelByName.TryGetValue(GUILD_CHANNEL, out channel))
		{
			this.ChatConfiguration.JoinedChannels.Remove(channel);
			this.ChatConfiguration.ChannelByName.Remove(GUILD_CHANNEL);
			this.ChatConfiguration.ChannelById.Remove(channel.ChannelId);
			this.History.Remove(channel.ChannelId);
			this.Refresh();
		}
	}

	/// <summary>A message the player typed.</summary>
	public void SendMessageToChannel(ChannelConfiguration channel, string text)
	{
		Dictionary<string, string> args = new Dictionary<string, string>();
		args["raw"] = text;
		this.Post(channel, ChatMessage.CHAT_MESSAGE_TYPE_BASIC, args);
	}

	/// <summary>Tells the guild's members that the guild changed (type: refresh, updateMOTD, ...).</summary>
	public void SendGuildUpdateToChannel(ChannelConfiguration channel, string type, string updateParam)
	{
		Dictionary<string, string> args = new Dictionary<string, string>();
		args["type"] = type;
		args["param"] = updateParam;
		this.Post(channel, ChatMessage.CHAT_MESSAGE_TYPE_GUILD_UPDATE, args);
	}

	public void SendSystemMessageToChannel(ChannelConfiguration channel, string message)
	{
		Dictionary<string, string> args = new Dictionary<string, string>();
		args["raw"] = message;
		this.Post(channel, ChatMessage.CHAT_MESSAGE_TYPE_SYSTEM, args);
	}

	private void Post(ChannelConfiguration channel, string type, Dictionary<string, string> args)
	{
		StringBuilder payload = new StringBuilder();
		new JsonFx.Json.JsonWriter(payload).Write(args);
		this.Request("send", channel, type, payload.ToString(), (Dictionary<string, object> reply) => this.Receive(channel, reply));
	}

	/// <summary>Asks the server for the channel's messages after the newest one held.</summary>
	public void Fetch(ChannelConfiguration channel)
	{
		if (channel != null && GameState.SessionId != null)
		{
			this.Request("fetch", channel, null, null, (Dictionary<string, object> reply) => this.Receive(channel, reply));
		}
	}

	/// <summary>A message that came in outside the channel's own requests (a test message).</summary>
	public void Receive(ChannelConfiguration channel, ChatMessage message)
	{
		message.Channel = channel;
		message.Valid = true;
		List<ChatMessage> history = this.GetHistory(channel);
		if (!history.Exists(m => m.MessageId == message.MessageId))
		{
			history.Add(message);
			if (history.Count > channel.MaxHistorySize)
			{
				history.RemoveAt(0);
			}
		}
		this.Refresh();
	}

	private void Receive(ChannelConfiguration channel, Dictionary<string, object> reply)
	{
		List<object> messages = reply.ContainsKey("Messages") ? reply["Messages"] as List<object> : null;
		if (messages == null || messages.Count == 0 || !this.ChatConfiguration.ChannelById.ContainsKey(channel.ChannelId))
		{
			return;
		}
		foreach (object data in messages)
		{
			this.Receive(channel, ChatMessage.LoadFromServerObject((Dictionary<string, object>)data));
		}
	}

	public List<ChatMessage> GetHistory(ChannelConfiguration channel)
	{
		List<ChatMessage> history;
		if (!this.History.TryGetValue(channel.ChannelId, out history))
		{
			history = this.History[channel.ChannelId] = new List<ChatMessage>();
		}
		return history;
	}

	private void Refresh()
	{
		if (this.View != null && this.View.gameObject.activeInHierarchy)
		{
			this.View.Render();
		}
	}

	private void Request(string action, ChannelConfiguration channel, string type, string payload, Action<Dictionary<string, object>> onReply)
	{
		JSONHTTPRequest request = new JSONHTTPRequest(GameConstants.BASE_SERVER_URL + "chat");
		request.IsPost = true;
		request.addParam("SessionId", GameState.SessionId);
		request.addParam("Action", action);
		if (channel != null)
		{
			List<ChatMessage> history = this.GetHistory(channel);
			request.addParam("ChannelId", channel.ChannelId);
			request.addParam("After", history.Count > 0 ? history[history.Count - 1].SentOn.ToString() : "0");
			request.addParam("Count", channel.RequestHistorySize.ToString());
		}
		if (payload != null)
		{
			request.addParam("Type", type);
			request.addParam("Payload", payload);
		}
		request.OnSuccess += (HTTPRequest r) => {
			if (request.JSONData != null && request.JSONData.SafeGetString("status") == "ok")
			{
				onReply(request.JSONData.GetSubtree("result"));
			}
			else
			{
				GameLog.warn("Chat " + action + " refused: " + (request.JSONData == null ? r.ResponseBody : request.JSONData.SafeGetString("error")));
			}
		};
		request.OnError += (HTTPRequest r) => GameLog.warn("Chat " + action + " failed: " + r.Error);
		request.Perform();
	}
}
