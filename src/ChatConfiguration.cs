/*
 * Holds chat enabled and banned flags plus the joined channels, indexed by name and by id.
 * loadFromServerData rebuilds all of this from a server dictionary, while DoInitialConfiguration
 * installs a local default with a single Global channel and chat disabled. Both replace the three
 * collections outright instead of merging into them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ChatConfiguration
{
	public bool Enabled;
	public bool Banned;
	public List<ChannelConfiguration> JoinedChannels;
	public Dictionary<string, ChannelConfiguration> ChannelByName;
	public Dictionary<string, ChannelConfiguration> ChannelById;

	public void loadFromServerData(Dictionary<string, object> data)
	{
		// Missing flags reset to false instead of keeping earlier values.
		if (data.ContainsKey("Banned"))
		{
			Banned = Convert.ToBoolean(data["Banned"]);
		}
		else
		{
			Banned = false;
		}
		if (data.ContainsKey("Enabled"))
		{
			Enabled = Convert.ToBoolean(data["Enabled"]);
		}
		else
		{
			Enabled = false;
		}
		JoinedChannels = new List<ChannelConfiguration>();
		ChannelByName = new Dictionary<string, ChannelConfiguration>();
		ChannelById = new Dictionary<string, ChannelConfiguration>();
		if (data.ContainsKey("Channels"))
		{
			Dictionary<string, object> subtree = data.GetSubtree("Channels");
			foreach (KeyValuePair<string, object> item in subtree)
			{
				// Each channel value is expected to be a string-keyed dictionary; the key of the
				// Channels entry itself is not used.
				Dictionary<string, object> channelData = item.Value as Dictionary<string, object>;
				ChannelConfiguration channelConfiguration = new ChannelConfiguration();
				channelConfiguration.loadFromServerData(channelData);
				// Channels without a name or id are skipped. A duplicate name or id overwrites the
				// earlier map entry, while both entries stay in JoinedChannels.
				if (channelConfiguration.IsValid)
				{
					JoinedChannels.Add(channelConfiguration);
					ChannelByName[channelConfiguration.ChannelName] = channelConfiguration;
					ChannelById[channelConfiguration.ChannelId] = channelConfiguration;
				}
			}
		}
	}

	public void DoInitialConfiguration()
	{
		Banned = false;
		Enabled = false;
		JoinedChannels = new List<ChannelConfiguration>();
		ChannelByName = new Dictionary<string, ChannelConfiguration>();
		ChannelById = new Dictionary<string, ChannelConfiguration>();
		ChannelConfiguration channelConfiguration = new ChannelConfiguration();
		channelConfiguration.ChannelName = "Global";
		channelConfiguration.ChannelId = "Global";
		channelConfiguration.FilterMessages = true;
		channelConfiguration.MaxHistorySize = 200;
		channelConfiguration.RequestHistorySize = 100;
		JoinedChannels.Add(channelConfiguration);
		ChannelByName[channelConfiguration.ChannelName] = channelConfiguration;
		ChannelById[channelConfiguration.ChannelId] = channelConfiguration;
	}
}
