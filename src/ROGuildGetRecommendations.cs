using System.Collections.Generic;

/// <summary>
/// Loads the open guilds the player could join, by guild id.
/// </summary>
public class ROGuildGetRecommendations : BaseTransaction
{
	public Dictionary<string, GuildDigest> LoadedResults;

	protected override void OnResults()
	{
		this.LoadedResults = new Dictionary<string, GuildDigest>();
		foreach (KeyValuePair<string, object> entry in this.ResultsRaw.GetSubtree("Guilds"))
		{
			GuildDigest digest = new GuildDigest();
			digest.loadFromServerData(entry.Value as Dictionary<string, object>);
			this.LoadedResults[entry.Key] = digest;
		}
	}
}
