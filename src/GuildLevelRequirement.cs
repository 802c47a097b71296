/*
 * Compares the level of the player's guild with the requirement's value. Delta gives the levels
 * remaining and Check applies the comparison operator.
 */
using System;
using UnityEngine;

[Serializable]
public class GuildLevelRequirement : Requirement
{
	public static double Delta(Requirement req)
	{
		// Without a guild, Delta reports 0 while Check fails, so a zero delta here does not mean
		// the requirement is met.
		if (GameState.Player.Guild == null)
		{
			return 0;
		}

		double playerVal = GameState.Player.Guild.Level;
		double deltaVal = req.Value;

		return deltaVal - playerVal;
	}


	public static bool Check(Requirement req)
	{
		if (GameState.Player.Guild == null)
		{
			return false;
		}

		bool retVal = false;
		double playerVal = GameState.Player.Guild.Level;

		// NOTE handle all the check types
		switch (req.CheckType)
		{
			case ">": retVal = playerVal > req.Value; break;
			case "<": retVal = playerVal < req.Value; break;
			case CHECK_TYPE_EQ: retVal = playerVal == req.Value; break;
			case CHECK_TYPE_GTE: retVal = playerVal >= req.Value; break;
			case CHECK_TYPE_LTE: retVal = playerVal <= req.Value; break;
		}
		return retVal;
	}

	public static string GetLocalizedString(Requirement req)
	{
        return JB.Loc("requirement_undefined");
	}
}
