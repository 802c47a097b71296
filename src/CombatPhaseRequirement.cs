/*
 * Compares the current combat phase from ExtraData, as a string, with the requirement's
 * StringValue using its CheckType. The check fails when no phase is supplied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CombatPhaseRequirement : Requirement
{
	public static bool Check(Requirement req, Dictionary<string, object> ExtraData)
	{
        if (ExtraData != null && ExtraData.ContainsKey("CurrentPhase"))
        {
            return RunStringComparison(req.CheckType, ExtraData["CurrentPhase"].ToString(), req.StringValue);
        }

        return false;
	}

	public static string GetLocalizedString(Requirement req)
	{
        return JB.Loc("requirement_undefined");
	}
}
