/*
 * Sends the search text as "searchValue" and turns each entry of the reply's "Guilds" list into a
 * GuildDigest added to Guilds.
 */
using System.Collections.Generic;

/// <summary>
/// Finds the guilds whose name contains the search text.
/// </summary>
public class GuildSearchTransaction : BaseTransaction
{
	public string SearchValue;
	/// <summary>
	/// Stays empty until OnResults fills it, so read it only after the reply.
	/// </summary>
	public List<GuildDigest> Guilds = new List<GuildDigest>();

	public GuildSearchTransaction(string searchValue)
	{
		this.SearchValue = searchValue;
		this.Args["searchValue"] = searchValue;
	}

	protected override void OnResults()
	{
		foreach (object data in this.ResultsRaw["Guilds"] as List<object>)
		{
			GuildDigest digest = new GuildDigest();
			digest.loadFromServerData(data as Dictionary<string, object>);
			this.Guilds.Add(digest);
		}
	}
}
