/*
 * Treats a claimed achievement as a number for requirement checks: 1 if the player has claimed the
 * achievement named by the requirement's counter name, 0 if not. Delta and Check then compare that
 * number with the requirement value.
 */
using UnityEngine;
using System;

[System.Serializable]
public class CompleteAchievementRequirement : Requirement
{
	public CompleteAchievementRequirement() { }


	public static double Delta(Requirement req)
	{
		double available = GameState.Player.CheckClaimedAchievement(req.CounterName)?1:0; //is complete
		// With Value 1, an unclaimed achievement gives a delta of 1 and a claimed one gives 0.
		var delta = req.Value - available;
		return delta;
	}

	public static bool Check(Requirement req)
	{
		bool flag = false;
		double available = GameState.Player.CheckClaimedAchievement(req.CounterName)?1:0; //is complete
		// A check type that matches no case leaves the result false.
		switch (req.CheckType)
		{
		case ">":
			flag = available > req.Value;
			break;

		case "<":
			flag = available < req.Value;
			break;

		case CHECK_TYPE_EQ:
			flag = available == req.Value;
			break;

		case CHECK_TYPE_GTE:
			flag = available >= req.Value;
			break;

		case CHECK_TYPE_LTE:
			flag = available <= req.Value;
			break;
		}
		return flag;
	}


	public static string GetLocalizedString(Requirement req)
	{
		// Achievements have no specific text here.
		return JB.Loc("requirement_undefined");
	}

}
