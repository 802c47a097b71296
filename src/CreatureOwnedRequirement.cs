/*
 * Counts the units stored in the PvP crafting storage of every map fixture whose template id
 * equals the requirement's counter name, then compares that count with a target. The target comes
 * from the player counter named by StringValue when one is set, and from Value otherwise. Delta
 * and Check repeat the same count, so each call walks every fixture.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreatureOwnedRequirement : Requirement
{
	public static double Delta(Requirement req)
	{
		double playerVal = 0;
		double deltaVal = 0;

		// support stringValue referring to partyService values
		if (req.StringValue != null && req.StringValue != string.Empty)
		{
		    // A non-empty StringValue overrides Value entirely: a named counter holding 5 makes
		    // the target 5 whatever Value holds.
		    deltaVal = GameState.Player.GetCounterValue(req.StringValue);
		}
		else
		{
			deltaVal = req.Value;
		}

		foreach(string key in GameState.Map.Fixtures.Keys)
		{
		    if (GameState.Map.Fixtures[key].PvpCrafting != null)
            {
                foreach(KeyValuePair<string, EntityPersistentData> data in GameState.Map.Fixtures[key].PvpCrafting.StoredUnits)
                {
                    if (data.Value.EntityTemplateId == req.CounterName)
                    {
                        playerVal++;
                    }
                }
            }
		}
		
		// Positive while units are missing: a target of 5 with 3 stored gives 2. Owning more than
		// the target gives a negative result.
		return deltaVal - playerVal;
	}

	public static bool Check(Requirement req)
	{
		bool retVal = false;
		double playerVal = 0;

		// support stringValue referring to partyService values
		double deltaVal = 0;
		if (req.StringValue != null && req.StringValue != string.Empty)
		{
		    deltaVal = GameState.Player.GetCounterValue(req.StringValue);
		}
		else
		{
			deltaVal = req.Value;
		}

		// get total amount of units owned
		foreach(string key in GameState.Map.Fixtures.Keys)
		{
		    if (GameState.Map.Fixtures[key].PvpCrafting != null)
            {
                foreach(KeyValuePair<string, EntityPersistentData> data in GameState.Map.Fixtures[key].PvpCrafting.StoredUnits)
                {
                    if (data.Value.EntityTemplateId == req.CounterName)
                    {
                        playerVal++;
                    }
                }
            }
		}

		// NOTE handle all the check types
		switch (req.CheckType)
		{
			case ">": retVal = playerVal > deltaVal; break;
			case "<": retVal = playerVal < deltaVal; break;
			case CHECK_TYPE_EQ: retVal = playerVal == deltaVal; break;
			case CHECK_TYPE_GTE: retVal = playerVal >= deltaVal; break;
			case CHECK_TYPE_LTE: retVal = playerVal <= deltaVal; break;
		}
		return retVal;
	}

	public static string GetLocalizedString(Requirement req)
	{
        return JB.Loc("requirement_undefined");
	}
}
