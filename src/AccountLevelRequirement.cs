/*
 * Converts the player's accumulated account XP resource into an account level through the growth
 * curve manager and compares that level with the requirement's value. Delta gives the levels still
 * needed and Check applies the comparison operator; each call reads live player state.
 */
using System;
using UnityEngine;

[Serializable]
public class AccountLevelRequirement : Requirement
{
	public static double Delta(Requirement req)
	{
		// The XP value is truncated to int before the growth curve turns it into a level.
		double playerVal = ServiceLocator.GrowthCurveManager.GetCurrentAccountLevel((int)GameState.Player.GetResourceValue("e_resource_accountxp"));
		double deltaVal = req.Value;

		// Positive while below the target: required 10 at level 7 gives 3. It goes negative once
		// the level passes the target.
		return deltaVal - playerVal;
	}
	
	public static bool Check(Requirement req)
	{
		bool retVal = false;
		double playerVal = ServiceLocator.GrowthCurveManager.GetCurrentAccountLevel((int)GameState.Player.GetResourceValue("e_resource_accountxp"));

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
        return JB.LocWithParams("requirement_influence", Hash.Create("influence_level", req.Value.ToString("N0")));
	}
}
