using System.Collections.Generic;

/// <summary>
/// Loads a guild with its roster (GuildLoaded).
/// </summary>
public class GuildLoadTransaction : BaseTransaction
{
	public string GuildId;
	public Guild GuildLoaded;

	public GuildLoadTransaction(string guildId)
	{
		this.GuildId = guildId;
		this.Args["guildId"] = guildId;
	}

	protected override void OnResults()
	{
		this.GuildLoaded = LoadGuild(this.ResultsRaw);
	}

	/// <summary>A guild from a reply's "Guild" data and its members' social data ("Roster").</summary>
	public static Guild LoadGuild(Dictionary<string, object> results)
	{
		Dictionary<string, object> data = results.GetSubtree("Guild");
		if (data == null)
		{
			return null;
		}
		Guild guild = new Guild();
		guild.loadFromServerData(data, results.GetSubtree("Roster"));
		return guild;
	}
}
