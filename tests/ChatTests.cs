/*
 * Two tests that need no server. One checks that a chat message read from server JSON is written
 * back with its sender, time and payload under other key names. The other checks that a chat
 * configuration drops a channel that has no id.
 */
using System.Collections.Generic;
using Xunit;

public class ChatTests
{
	[Fact]
	public void MessageFromTheServerIsWrittenBackAsJson()
	{
		ServiceLocator.time = new GameTime();
		ServiceLocator.time.updateTimers();
		ServiceLocator.time.serverAbsoluteTimeInMilliseconds = 1700000000000;
		ServiceLocator.time.updateTimers();
		Dictionary<string, object> data = (Dictionary<string, object>)Json.Deserialize(
			"{\"MessageId\":\"m9\",\"Type\":\"BASIC\",\"SentOn\":1699999990000,\"SentBy\":\"u2\"," +
			"\"Payload\":{\"raw\":\"Attack at dawn\"},\"UserMeta\":{\"ScreenName\":\"Brenna\",\"Level\":8}}");

		ChatMessage message = ChatMessage.LoadFromServerObject(data);
		Dictionary<string, object> json = (Dictionary<string, object>)Json.Deserialize(message.ToJSON());

		Assert.Equal("Brenna", json["senderScreenName"]);
		Assert.Equal("u2", json["senderUserId"]);
		// Json.Deserialize yields integers as long, so the expected value is a long literal.
		Assert.Equal(1699999990000L, json["sentOn"]);
		Assert.Equal("Attack at dawn", ((Dictionary<string, object>)json["messageArgs"])["raw"]);
		// The receive time is taken from the game clock set above, ten seconds after SentOn.
		Assert.True(message.ReceivedOn >= 1700000000000);
	}

	[Fact]
	public void ConfigurationKeepsOnlyValidChannels()
	{
		ChatConfiguration config = new ChatConfiguration();
		config.loadFromServerData((Dictionary<string, object>)Json.Deserialize(
			"{\"Enabled\":true,\"Channels\":{\"a\":{\"ChannelName\":\"Global\",\"ChannelId\":\"c1\",\"MaxHistorySize\":50}," +
			"\"b\":{\"ChannelName\":\"NoId\"}}}"));

		Assert.True(config.Enabled);
		// Channel "b" has no ChannelId, so only "Global" is joined.
		Assert.Single(config.JoinedChannels);
		Assert.Equal(50, config.ChannelById["c1"].MaxHistorySize);
	}
}
