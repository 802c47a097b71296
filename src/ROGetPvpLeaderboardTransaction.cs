using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the PvP leaderboard (the top and the player's neighbours) into PvpManager.
/// </summary>
public class ROGetPvpLeaderboardTransaction : BaseTransaction
{
	protected override void OnResults()
	{
		PvpManager pvp = ServiceLocator.PvpManager;
		pvp.SetLbTop(this.ResultsRaw["Top"] as List<object>);
		pvp.SetLbNeighbors(this.ResultsRaw.SafeGetInt("Rank"), this.ResultsRaw["Neighbors"] as List<object>);
		pvp.LastLeaderBoardLoadedTime = Time.realtimeSinceStartup;
		pvp.LeaderboardDirty = false;
	}
}
