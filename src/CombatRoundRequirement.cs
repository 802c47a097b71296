/*
 * Compares the current round number passed in ExtraData with the requirement's value after
 * converting it to double. When ExtraData is null or has no round, the check is false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CombatRoundRequirement : Requirement
{
	public static bool Check(Requirement req, Dictionary<string, object> ExtraData)
	{
        if (ExtraData != null && ExtraData.ContainsKey("CurrentRound"))
        {
            return RunComparison(req.CheckType, Convert.ToDouble(ExtraData["CurrentRound"]), req.Value);
        }

        return false;
	}

	public static string GetLocalizedString(Requirement req)
	{
        return JB.Loc("requirement_undefined");
	}
}
