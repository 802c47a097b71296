using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the leaderboard of every event the server keeps scores for into EventManager.
/// </summary>
public class ROGetEventLeaderboardTransaction : BaseTransaction
{
	protected override void OnResults()
	{
		EventManager events = ServiceLocator.EventManager;
		foreach (KeyValuePair<string, object> board in this.ResultsRaw.GetSubtree("Events"))
		{
			Dictionary<string, object> data = board.Value as Dictionary<string, object>;
			events.SetEventTopLB(board.Key, data["Top"] as List<object>);
			events.SetEventNeighborLB(board.Key, data.SafeGetInt("Rank"), data["Neighbors"] as List<object>);
		}
		events.LastLeaderboardsLoadedTime = Time.realtimeSinceStartup;
	}
}
