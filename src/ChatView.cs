using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chat over the town, as ServiceLocator.Chat shows and hides it: one joined channel's
/// messages (the guild's while the player is in one), oldest first, a button that turns to the
/// next joined channel, and an input whose text is sent to the channel. While shown it asks the
/// chat server for new messages every few seconds.
/// </summary>
public class ChatView : MonoBehaviour
{
	public const float POLL_SECONDS = 2f;
	public const string ROW_PREFAB = "ChatMessageItem";

	public UILabel ChannelLabel;
	public UIGrid ScrollPanel;
	public UIInput MessageInput;

	public ChannelConfiguration Channel;
	protected float NextPoll;

	private void OnEnable()
	{
		this.NextPoll = 0f;
	}

	private void Update()
	{
		if (Time.time >= this.NextPoll)
		{
			this.NextPoll = Time.time + POLL_SECONDS;
			ServiceLocator.Chat.Fetch(this.CurrentChannel());
		}
	}

	/// <summary>The channel shown: the one the player turned to while it stays joined, else the guild's, else the first.</summary>
	public ChannelConfiguration CurrentChannel()
	{
		ChatConfiguration config = ServiceLocator.Chat.ChatConfiguration;
		if (this.Channel != null && config.JoinedChannels.Contains(this.Channel))
		{
			return this.Channel;
		}
		ChannelConfiguration guild;
		config.ChannelByName.TryGetValue(ChatManager.GUILD_CHANNEL, out guild);
		return guild ?? (config.JoinedChannels.Count > 0 ? config.JoinedChannels[0] : null);
	}

	public void Render()
	{
		ChannelConfiguration channel = this.CurrentChannel();
		this.ChannelLabel.text = channel == null ? string.Empty : JB.Loc("chat_channel_" + channel.ChannelName);
		foreach (Transform row in this.ScrollPanel.GetChildList())
		{
			this.ScrollPanel.RemoveChild(row);
			DestroyImmediate(row.gameObject);
		}
		if (channel == null)
		{
			return;
		}
		foreach (ChatMessage message in ServiceLocator.Chat.GetHistory(channel))
		{
			GameObject go = ServiceLocator.ResourceCache.FetchPrefabFromDisk(ROW_PREFAB);
			go.GetComponent<ChatMessageItem>().Setup(message);
			this.ScrollPanel.AddChild(go.transform);
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
		}
		this.ScrollPanel.Reposition();
	}

	public void OnChannelClicked()
	{
		List<ChannelConfiguration> channels = ServiceLocator.Chat.ChatConfiguration.JoinedChannels;
		this.Channel = channels[(channels.IndexOf(this.CurrentChannel()) + 1) % channels.Count];
		this.Render();
		ServiceLocator.Chat.Fetch(this.Channel);
	}

	/// <summary>Sends the typed text to the channel shown; an empty text is not sent.</summary>
	public void OnSubmit()
	{
		string text = (this.MessageInput.value ?? string.Empty).Trim();
		this.MessageInput.value = string.Empty;
		if (text != string.Empty && this.CurrentChannel() != null)
		{
			ServiceLocator.Chat.SendMessageToChannel(this.CurrentChannel(), text);
		}
	}
}
