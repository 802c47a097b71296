/*
 * Each frame, while GameState.Player is set, copies three player counters into public int fields
 * by casting each counter value to int.
 */
using UnityEngine;

public class PlayerDebugger : MonoBehaviour {
	public int LeaderMax = 0;
	public int ArmyMax = 0;
	public int RecruitsStarted = 0;
	public PlayerDebugger ()
	{
	}

	public void Update ()
	{
		if (GameState.Player != null) {
			this.UpdateDisplay ();
		}
	}

	public void UpdateDisplay ()
	{
		this.LeaderMax = (int)GameState.Player.GetCounterValue ("LeaderMax");
		this.ArmyMax = (int)GameState.Player.GetCounterValue ("ArmyMax");
		this.RecruitsStarted = (int)GameState.Player.GetCounterValue ("RecruitStarted");
	}
}
