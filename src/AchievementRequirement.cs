/*
 * Tests a named player-history counter against the requirement's value. Delta returns how far the
 * counter still is from that value, and Check applies the comparison operator.
 */
using System;
using UnityEngine;
using JsonFx.Json;

[Serializable]
public class AchievementRequirement : Requirement
{
	public static double Delta(Requirement req)
	{
		double playerVal = GameState.Player.GetPlayerHistoryValue(req.CounterName);
		double deltaVal = req.Value;

		return deltaVal - playerVal;
	}

	public static bool Check(Requirement req)
	{
		bool retVal = false;
		double playerVal = GameState.Player.GetPlayerHistoryValue(req.CounterName);

		// NOTE handle all the check types
		switch (req.CheckType)
		{
			// An operator string outside these five cases matches nothing, so Check returns false.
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
