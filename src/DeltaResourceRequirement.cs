/*
 * Measures progress toward a resource amount, with the progress so far supplied by the caller in
 * ExtraData rather than read from player state. Delta returns the amount still needed and Check
 * compares progress with Value. Missing progress counts as zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DeltaResourceRequirement : Requirement
{
	public static double Delta(Requirement req, Dictionary<string, object> ExtraData)
	{
		double playerVal = 0;
        if (ExtraData != null && ExtraData.ContainsKey("Progress"))
        {
            playerVal += Convert.ToDouble(ExtraData["Progress"]);
        }
		double deltaVal = req.Value;

		// Value 500 with Progress 120 leaves 380.
		return deltaVal - playerVal;
	}

	public static bool Check(Requirement req, Dictionary<string, object> ExtraData)
	{
		bool retVal = false;
        double playerVal = 0;
        if (ExtraData != null && ExtraData.ContainsKey("Progress"))
        {
            playerVal += Convert.ToDouble(ExtraData["Progress"]);
        }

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
        // Value is converted to int for display, which rounds it to the nearest whole number.
        return JB.LocWithParams("requirement_resources", Hash.Create("resource", GameObjectExtensions.FormatResourceAmount(req.CounterName, Convert.ToInt32(req.Value))));
	}
}
