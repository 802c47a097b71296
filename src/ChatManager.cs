using System;
using System.Collections.Generic;

/// <summary>
/// The player's chat (ServiceLocator.Chat): the channels joined (Global, and Alliance while the
/// player is in a guild) and the messages posted on each. No chat server runs here, so what the
/// game posts stays in the channel's history, as the chat view would list it.
/// </summary>
public class ChatManager
{
	public const string GUILD_CHANNEL = "Alliance";

	public ChatConfiguration ChatConfiguration = new ChatConfiguration();
	public Dictionary<string, List<ChatMessage>> History = new Dictionary<string, List<ChatMessage>>();
	public bool ViewVisible = true;

	public ChatManager()
	{
		this.Reconnect();
	}

	public void Reconnect()
	{
		this.ChatConfiguration.DoInitialConfiguration();
		this.OnGuildStateUpdated();
	}

	public void ShowView()
	{
		this.ViewVisible = true;
	}

	public void HideView()
	{
		this.ViewVisible = false;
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
		}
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
		ChatMessage message = new ChatMessage();
		message.MessageId = Guid.NewGuid().ToString("N");
		message.Type = type;
		message.SenderUserId = GameState.Authentication.PlatformUserId;
		message.SenderScreenName = GameState.Authentication.ScreenName;
		message.MessageArgs = args;
		message.SentOn = message.ReceivedOn = (long)ServiceLocator.time.projectedServerTimeInMilliseconds;
		message.Channel = channel;
		message.Valid = true;
		List<ChatMessage> history;
		if (!this.History.TryGetValue(channel.ChannelId, out history))
		{
			history = this.History[channel.ChannelId] = new List<ChatMessage>();
		}
		history.Add(message);
		if (history.Count > channel.MaxHistorySize)
		{
			history.RemoveAt(0);
		}
	}
}
