using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One message in the chat view: the sender's name and what was said, or the guild update or
/// system text. A tap on the name opens the sender's card.
/// </summary>
public class ChatMessageItem : MonoBehaviour
{
	public UILabel SenderLabel;
	public UILabel TextLabel;

	public ChatMessage Message;

	public void Setup(ChatMessage message)
	{
		this.Message = message;
		this.SenderLabel.text = message.SenderScreenName ?? string.Empty;
		Dictionary<string, string> args = message.MessageArgs;
		string raw;
		args.TryGetValue("raw", out raw);
		if (message.Type == ChatMessage.CHAT_MESSAGE_TYPE_GUILD_UPDATE)
		{
			string type, param;
			args.TryGetValue("type", out type);
			args.TryGetValue("param", out param);
			this.TextLabel.text = JB.LocWithParams("chat_guild_update_" + type, Hash.Create("screenName", message.SenderScreenName, "param", param ?? string.Empty));
		}
		else
		{
			this.TextLabel.text = raw ?? string.Empty;
		}
	}

	public void OnSenderClicked()
	{
		if (string.IsNullOrEmpty(this.Message.SenderScreenName))
		{
			return;
		}
		GuildMemberDetails card = ServiceLocator.UIManager.OpenPopupImmediate<GuildMemberDetails>("GuildPlayerDetailsInterior", true, false);
		card.RenderFromChatMessage(this.Message);
		ServiceLocator.UIManager.OnPopupReady(card);
	}
}
