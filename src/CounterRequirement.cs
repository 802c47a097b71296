/*
 * Compares a named player counter with the requirement value and builds display text for the
 * requirement. GetLocSubs and GetLocalizedString each special-case counter names: only
 * GuildhallLevel gets a substitution entry, four building-level names get their own strings, and
 * any other name falls back to an undefined-requirement string.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class CounterRequirement : Requirement
{

	public CounterRequirement() { }


	public static double Delta(Requirement req)
	{
		double available = GameState.Player.GetCounterValue(req.CounterName);
		// Needing level 5 with the counter at 3 gives a delta of 2.
		var delta = req.Value - available;
		return delta;
	}

	public static bool Check(Requirement req)
	{
		bool flag = false;
		double available = GameState.Player.GetCounterValue(req.CounterName);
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
	
	public static Dictionary<string, string> GetLocSubs(Requirement req)
	{
		Dictionary<string, string> subs = new Dictionary<string, string>();
		// Any other counter name yields an empty dictionary rather than null.
		if (req.CounterName == "GuildhallLevel")
		{
			subs["level"] = req.Value.ToString();
		}
		return subs;
	}
	
	public static string GetLocalizedString(Requirement req)
	{
		if (req.CounterName == "GuildhallLevel")
		{
			// The N0 format adds group separators and drops decimals, so 1200 shows as 1,200 in an
			// English-style culture.
			return JB.LocWithParams("requirement_guildhall_level",Hash.Create("guildhall_level",req.Value.ToString("N0")));
		}
		if (req.CounterName == "GatehouseLevel")
		{
			return JB.LocWithParams("requirement_gatehouse_level",Hash.Create("gatehouse_level",req.Value.ToString("N0")));
		}
		if (req.CounterName == "ForgeLevel")
		{
			// The ForgeLevel text receives no level parameter.
			return JB.Loc("ForgeLevel");
		}
		if (req.CounterName == "LabLevel")
		{
			return JB.LocWithParams("requirement_lab_level",Hash.Create("level",req.Value.ToString("N0")));
		}
		// Counter names not listed above share this generic text.
		return JB.Loc("requirement_undefined");
	}
}
