/*
 * Settings for one chat channel, filled from a server dictionary. Keys absent from the data keep
 * their current values, so the defaults 200, 100 and true survive a partial payload.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ChannelConfiguration
{
	public string ChannelName;

	public string ChannelId;

	public int MaxHistorySize = 200;

	public int RequestHistorySize = 100;

	public bool FilterMessages = true;

	public void loadFromServerData(Dictionary<string, object> data)
	{
		if (data.ContainsKey("ChannelName"))
		{
			// A non-string value becomes null here, which makes IsValid false.
			ChannelName = (data["ChannelName"] as string);
		}
		if (data.ContainsKey("MaxHistorySize"))
		{
			MaxHistorySize = Convert.ToInt32(data["MaxHistorySize"]);
		}
		if (data.ContainsKey("RequestHistorySize"))
		{
			RequestHistorySize = Convert.ToInt32(data["RequestHistorySize"]);
		}
		if (data.ContainsKey("FilterMessages"))
		{
			FilterMessages = Convert.ToBoolean(data["FilterMessages"]);
		}
		if (data.ContainsKey("ChannelId"))
		{
			ChannelId = (data["ChannelId"] as string);
		}
	}

	public bool IsValid => !string.IsNullOrEmpty(ChannelName) && !string.IsNullOrEmpty(ChannelId);
}
