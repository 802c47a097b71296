/*
 * Compares the number of members on the player's guild roster with the requirement's value. Delta
 * gives the shortfall and Check applies the comparison operator.
 */
using System;
using UnityEngine;

[Serializable]
public class GuildMembershipRequirement : Requirement
{
	public static double Delta(Requirement req)
	{
		// With no guild, Delta gives 0 while Check gives false. With a guild, Value 10 and 7
		// members give a delta of 3.
		if (GameState.Player.Guild == null)
		{
			return 0;
		}

		double playerVal = GameState.Player.Guild.Roster.Count;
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
		double playerVal = GameState.Player.Guild.Roster.Count;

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
