using System;
using System.Collections.Generic;

/// <summary>
/// Loads another player's state and map to look at (GameState.ViewPlayer and ViewMap) and shows
/// them in the ViewUserMapScene.
/// </summary>
public class ViewUserTransaction : BaseTransaction
{
	public ViewUserTransaction(string userId) : this(userId, 0)
	{
	}

	public ViewUserTransaction(string userId, int rank)
	{
		this.Args["userId"] = userId;
		this.Args["rank"] = rank;
	}

	protected override void OnResults()
	{
		Player player = new Player();
		player.loadFromServerData(this.ResultsRaw.GetSubtree("Player"));
		Map map = new Map();
		map.loadFromServerData(this.ResultsRaw.GetSubtree("Map"));
		GameState.ViewPlayer = player;
		GameState.ViewMap = map;
		GameState.ViewRank = Convert.ToInt32(this.ResultsRaw["Rank"]);
		GameState.IsViewingAnotherPlayer = true;
		// The scene change that the caller queued: the other player's town shows.
		ServiceLocator.SceneManager.ShowScene(ViewUserMapScene.NAME);
	}
}
