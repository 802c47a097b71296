// Stand-in for the game's chat server: the channels a player may join (Global, and the guild's
// channel while a member, by the name Alliance) and each channel's recent messages, relayed
// between players as they fetch them. POST /chat (form: SessionId, Action, ChannelId, After,
// Count, Type, Payload), in the data shapes that ChatConfiguration and ChatMessage read.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		private const int ChatHistorySize = 200;
		private readonly Dictionary<string, List<JsonObject>> chatChannels = new Dictionary<string, List<JsonObject>>();
		private long lastChatTime;

		private JsonObject ChatConfig(JsonObject account)
		{
			JsonObject channels = new JsonObject { ["Global"] = new JsonObject { ["ChannelName"] = "Global", ["ChannelId"] = "Global", ["MaxHistorySize"] = ChatHistorySize } };
			JsonObject guild = GuildOf(account);
			if (guild != null)
			{
				channels["Alliance"] = new JsonObject { ["ChannelName"] = "Alliance", ["ChannelId"] = Str(guild, "ChatChannel"), ["MaxHistorySize"] = ChatHistorySize };
			}
			return new JsonObject { ["Enabled"] = true, ["Banned"] = false, ["Channels"] = channels };
		}

		/// <summary>"connect" answers the player's channels; "send" posts a message (Type, Payload) to one
		/// of them; "send" and "fetch" answer the channel's messages sent after After (at most Count).</summary>
		private JsonObject Chat(Dictionary<string, string> form)
		{
			JsonObject account;
			if (!sessions.TryGetValue(form.GetValueOrDefault("SessionId") ?? string.Empty, out account)) { return Error("Invalid session"); }
			JsonObject config = ChatConfig(account);
			string action = form.GetValueOrDefault("Action");
			if (action == "connect") { return Ok(new JsonObject { ["Config"] = config }); }
			string channelId = form.GetValueOrDefault("ChannelId");
			if (!config["Channels"].AsObject().Any(c => Str(c.Value, "ChannelId") == channelId)) { return Error("Not in channel " + channelId); }
			List<JsonObject> history = ChatChannel(channelId);
			if (action == "send")
			{
				JsonObject payload = JsonNode.Parse(form.GetValueOrDefault("Payload") ?? "{}") as JsonObject;
				ChatPost(channelId, account, form.GetValueOrDefault("Type"), payload ?? new JsonObject());
			}
			else if (action != "fetch") { return Error("Unknown chat action " + action); }
			long after = long.Parse(form.GetValueOrDefault("After") ?? "0");
			int count = int.Parse(form.GetValueOrDefault("Count") ?? ChatHistorySize.ToString());
			List<JsonObject> newer = history.Where(m => Num(m, "SentOn") > after).ToList();
			return Ok(new JsonObject { ["Messages"] = new JsonArray(newer.Skip(Math.Max(0, newer.Count - count)).Select(m => m.DeepClone()).ToArray()) });
		}

		private List<JsonObject> ChatChannel(string channelId)
		{
			List<JsonObject> history;
			if (!chatChannels.TryGetValue(channelId, out history)) { chatChannels[channelId] = history = new List<JsonObject>(); }
			return history;
		}

		/// <summary>Keeps a message on the channel, stamped later than the one before, with its sender's
		/// card data (none for the server's own).</summary>
		private JsonObject ChatPost(string channelId, JsonObject account, string type, JsonObject payload)
		{
			lastChatTime = Math.Max(Now, lastChatTime + 1);
			JsonObject message = new JsonObject { ["MessageId"] = Guid.NewGuid().ToString("N"), ["Type"] = type, ["SentOn"] = lastChatTime, ["Payload"] = payload };
			if (account != null)
			{
				JsonObject player = Player(account);
				JsonObject guild = GuildOf(account);
				message["SentBy"] = Str(account, "UserId");
				message["UserMeta"] = new JsonObject { ["ScreenName"] = Str(player, "ScreenName"), ["Level"] = Num(player, "Level"), ["Power"] = Num(player, "Power"), ["Trophies"] = Trophies(account), ["GuildId"] = guild == null ? string.Empty : Str(guild, "Id") };
			}
			List<JsonObject> history = ChatChannel(channelId);
			history.Add(message);
			if (history.Count > ChatHistorySize) { history.RemoveAt(0); }
			return message;
		}

		/// <summary>The developers' test: the server posts a message of its own on Global and answers it.</summary>
		private JsonObject ChatTestMessage(JsonObject account, JsonObject args)
		{
			JsonObject message = ChatPost("Global", null, "SYSTEM", new JsonObject { ["raw"] = "Test message for " + Str(Player(account), "ScreenName") });
			return Ok(new JsonObject { ["ChannelId"] = "Global", ["Message"] = message.DeepClone() });
		}
	}
}
