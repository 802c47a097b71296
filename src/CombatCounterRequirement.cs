/*
 * Looks up a counter held by the combat manager under the requirement's counter name and compares
 * it with the requirement's value using the shared comparison helper. ExtraData is not read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CombatCounterRequirement : Requirement
{
	public static bool Check(Requirement req, Dictionary<string, object> ExtraData)
	{
        double counterValue = ServiceLocator.CombatManager.GetCounterValue(req.CounterName);

        return RunComparison(req.CheckType, counterValue, req.Value);
	}

	public static string GetLocalizedString(Requirement req)
	{
        return JB.Loc("requirement_undefined");
	}
}
