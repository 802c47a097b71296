/*
 * Compares the progress number passed in ExtraData with the requirement's value. The progress is
 * converted to double so boxed numbers of any type work, and a missing progress entry fails the
 * check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CombatRequirement : Requirement
{
	public static bool Check(Requirement req, Dictionary<string, object> ExtraData)
	{
        if (ExtraData != null && ExtraData.ContainsKey("Progress"))
        {
            return RunComparison(req.CheckType, Convert.ToDouble(ExtraData["Progress"]), req.Value);
        }

        return false;
	}

	public static string GetLocalizedString(Requirement req)
	{
        return JB.Loc("requirement_undefined");
	}
}
