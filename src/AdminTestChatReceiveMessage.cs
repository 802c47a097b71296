using System.Collections.Generic;

/// <summary>
/// Developer tool: asks the server for a test chat message, which the chat receives on its channel.
/// </summary>
public class AdminTestChatReceiveMessage : BaseTransaction
{
	protected override void OnResults()
	{
		ChannelConfiguration channel;
		if (ServiceLocator.Chat.ChatConfiguration.ChannelById.TryGetValue(this.ResultsRaw.SafeGetString("ChannelId"), out channel))
		{
			ServiceLocator.Chat.Receive(channel, ChatMessage.LoadFromServerObject(this.ResultsRaw.GetSubtree("Message")));
		}
	}
}
