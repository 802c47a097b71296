/*
 * Compares a player flag, read by counter name with 0 as the fallback, against the requirement's
 * value. Delta gives the remaining difference and Check applies the comparison operator.
 */
using System;
using UnityEngine;

[Serializable]
public class FlagRequirement : Requirement
{
	public static double Delta(Requirement req)
	{
		double playerVal = GameState.Player.GetFlagValue(req.CounterName, 0);
		double deltaVal = req.Value;

		// An unset flag reads as 0, so Value 1 gives a delta of 1.
		return deltaVal - playerVal;
	}

	public static bool Check(Requirement req)
	{
		bool retVal = false;
		double playerVal = GameState.Player.GetFlagValue(req.CounterName, 0);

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
