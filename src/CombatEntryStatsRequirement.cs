/*
 * Reads one stat of the combat entry passed in ExtraData and compares it with the requirement's
 * value. Without an entry the check is false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CombatEntryStatsRequirement : Requirement
{
	public static bool Check(Requirement req, Dictionary<string, object> ExtraData)
	{
        if (ExtraData != null && ExtraData.ContainsKey("Entry"))
        {
            CombatEntryComponent entry = ExtraData["Entry"] as CombatEntryComponent;
            double statsVal = 0;
            if (req.CounterName == "Hp")
            {
                statsVal = ServiceLocator.CombatManager.round.GetHealth(entry.EntityId);
            }
            else if (req.CounterName == "PercentHp")
            {
                double hp = ServiceLocator.CombatManager.round.GetHealth(entry.EntityId);
                double maxHp = entry.GetStats()["MaxHitPoints"];
                // PercentHp is a fraction, not a percentage: 50 health out of 200 MaxHitPoints
                // gives 0.25, and that is the number compared with Value.
                statsVal = hp / maxHp;
            }
            else
            {
                // Any other counter name is used directly as a stat key.
                statsVal = entry.GetStats()[req.CounterName];    
            }

            return RunComparison(req.CheckType, statsVal, req.Value);
        }

        return false;
	}

	public static string GetLocalizedString(Requirement req)
	{
        return JB.Loc("requirement_undefined");
	}
}
