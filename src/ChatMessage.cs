/*
 * Represents one chat message from the server. LoadFromServerObject maps the server's key names
 * onto fields and flattens the Payload and UserMeta subtrees into string dictionaries, and ToJSON
 * writes a subset of the fields back out as JSON. IsFromMe compares the sender id with the
 * authenticated platform user id.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using JsonFx.Json;
using UnityEngine;

[Serializable]
public class ChatMessage
{
	public const string CHAT_MESSAGE_TYPE_OFFICIAL = "OFFICIAL";

	public const string CHAT_MESSAGE_TYPE_BASIC = "BASIC";

	public const string CHAT_MESSAGE_TYPE_SYSTEM = "SYSTEM";

	public const string CHAT_MESSAGE_TYPE_GUILD_UPDATE = "GUILD_UPDATE";

	private const string m_ChatSalt = "CHAT_SALT_PLACEHOLDER";

	public string MessageId;

	public string Type;

	public string SenderUserId;

	public string SenderScreenName;

	public string SanitizedUserMessage;

	public Dictionary<string, string> MessageArgs;

	public Dictionary<string, string> UserMetaData;

	public long SentOn;

	public long ReceivedOn;

	public bool Valid;

	public bool Transient;

	public ChannelConfiguration Channel;

	public bool IsFromMe => SenderUserId == GameState.Authentication.PlatformUserId;

	private bool CheckSumMessage()
	{
		bool result = false;
		if (MessageArgs != null && MessageArgs.ContainsKey("raw"))
		{
			string raw = MessageArgs["raw"];
			if (MessageArgs.ContainsKey("checkSum"))
			{
				string expected = MessageArgs["checkSum"];
				MD5 md5 = MD5.Create();
				byte[] bytes = Encoding.Unicode.GetBytes(raw + "_CHAT_SALT_PLACEHOLDER");
				byte[] hash = md5.ComputeHash(bytes);
				StringBuilder stringBuilder = new StringBuilder();
				for (int i = 0; i < hash.Length; i++)
				{
					stringBuilder.Append(hash[i].ToString("x2"));
				}
				string computed = stringBuilder.ToString();
				if (computed == expected)
				{
					result = true;
				}
				else
				{
					GameLog.warn("Forged official message computed" + computed + " but wanted " + expected);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Channel and Valid are left unset, and SenderScreenName is set only when UserMeta carries
	/// ScreenName. ReceivedOn comes from the local game clock, truncated to a whole number, not
	/// from the payload.
	/// </summary>
	public static ChatMessage LoadFromServerObject(Dictionary<string, object> obj)
	{
		ChatMessage chatMessage = new ChatMessage();
		chatMessage.SanitizedUserMessage = obj.SafeGetString("SanitizedUserMessage");
		chatMessage.MessageId = obj.SafeGetString("MessageId");
		chatMessage.Type = obj.SafeGetString("Type");
		chatMessage.SentOn = obj.SafeGetLong("SentOn", 0L);
		chatMessage.SenderUserId = obj.SafeGetString("SentBy");
		chatMessage.ReceivedOn = (long)ServiceLocator.time.gameTime;
		chatMessage.Transient = obj.SafeGetBool("Transient", false);
		Dictionary<string, string> messageArgs = new Dictionary<string, string>();
		Dictionary<string, object> payload = obj.GetSubtree("Payload");
		if (payload != null)
		{
			foreach (KeyValuePair<string, object> item in payload)
			{
				// Non-string payload values become null entries; they are not dropped or
				// converted.
				messageArgs[item.Key] = (item.Value as string);
			}
		}
		chatMessage.MessageArgs = messageArgs;
		Dictionary<string, string> userMetaData = new Dictionary<string, string>();
		Dictionary<string, object> userMeta = obj.GetSubtree("UserMeta");
		if (userMeta != null)
		{
			foreach (KeyValuePair<string, object> item in userMeta)
			{
				// Unlike Payload, metadata values are turned into strings with ToString, so
				// numbers keep their value; a null value throws here.
				userMetaData[item.Key] = item.Value.ToString();
			}
		}
		chatMessage.UserMetaData = userMetaData;
		if (chatMessage.UserMetaData.ContainsKey("ScreenName"))
		{
			chatMessage.SenderScreenName = chatMessage.UserMetaData["ScreenName"];
		}
		return chatMessage;
	}

	/// <summary>
	/// Writes only the sender, type, args and SentOn, under camel-case keys that differ from the
	/// server's input names, so the output cannot be passed back to LoadFromServerObject unchanged.
	/// </summary>
	public string ToJSON()
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["senderUserId"] = SenderUserId;
		dictionary["senderScreenName"] = SenderScreenName;
		dictionary["messageType"] = Type;
		dictionary["messageArgs"] = MessageArgs;
		dictionary["sentOn"] = SentOn;
		StringBuilder sb = new StringBuilder();
		JsonWriter jsonWriter = new JsonWriter(sb);
		jsonWriter.Write(dictionary);
		return sb.ToString();
	}
}
