/*
 * Tests and spends a player resource. Delta and Check compare the amount the player holds with the
 * requirement value. Process deducts that value by granting its negative, then tracks the spend as
 * an event.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ConsumeResourceRequirement : Requirement
{
	public ConsumeResourceRequirement() { }


	public static double Delta(Requirement req)
	{
		double available = GameState.Player.GetResourceValue(req.CounterName);
		// A positive delta is the shortfall: needing 50 while holding 30 gives 20, and a surplus
		// gives a negative number.
		var delta = req.Value - available;
		return delta;
	}

	public static bool Check(Requirement req)
	{
		bool flag = false;
		double available = GameState.Player.GetResourceValue(req.CounterName);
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
	
	public static void Process(Requirement req)
	{
		// Process runs no check of its own, so callers must confirm the amount beforehand.
		GameState.Player.GrantResource(req.CounterName, req.Value * -1);
		// The tracked amount is truncated toward zero, so a value of 2.7 is tracked as -2.
		ServiceLocator.EventManager.Track(req.CounterName, (int)(req.Value * -1), "Spend");
	}

	public static string GetLocalizedString(Requirement req)
	{
		// Convert.ToInt32 rounds the value for display, so 2.7 shows as 3.
		return JB.LocWithParams("requirement_resources",Hash.Create("resource",req.CounterName.FormatResourceAmount(Convert.ToInt32(req.Value))));
	}

}
