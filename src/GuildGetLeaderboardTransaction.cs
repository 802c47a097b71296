using System.Collections.Generic;

/// <summary>
/// Loads the guild leaderboard (the top and the neighbours of the given guild) into GuildManager.
/// </summary>
public class GuildGetLeaderboardTransaction : BaseTransaction
{
	public GuildGetLeaderboardTransaction(string guildId)
	{
		this.Args["guildId"] = guildId;
	}

	protected override void OnResults()
	{
		GuildManager guilds = ServiceLocator.Guilds;
		guilds.SetLbTop(this.ResultsRaw["Top"] as List<object>);
		guilds.SetLbNeighbors(this.ResultsRaw.SafeGetInt("Rank"), this.ResultsRaw["Neighbors"] as List<object>);
		guilds.LastLeaderBoardLoadedTime = ServiceLocator.time.projectedServerTimeInMilliseconds / 1000d;
		guilds.LeaderboardDirty = false;
	}
}
