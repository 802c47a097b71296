using System;

/// <summary>
/// Moves the player's achievement progress. Each constant names the history counter that the
/// achievements' AchievementRequirement tasks read.
/// </summary>
public class AchievementManager
{
	public const string EQUIP_GEAR = "equip_gear";
	public const string HEROES = "heroes";
	public const string PVP_MATCH = "pvp_match";

	/// <summary>
	/// Adds increment to the history counter, and raises it to atLeast when that is higher.
	/// </summary>
	public void UpdateAchievementProgress(string counterName, int increment, int atLeast)
	{
		double value = GameState.Player.GetPlayerHistoryValue(counterName) + increment;
		GameState.Player.History[counterName] = Math.Max(value, atLeast);
	}
}
