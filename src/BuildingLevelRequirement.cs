using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BuildingLevelRequirement : Requirement
{
	/// <summary>
	/// A given "BuildingLevel" is used directly, as in Check; otherwise ExtraData must contain
	/// "BuildingID". A missing fixture or missing upgrade data counts as level 0, so the full
	/// required level is returned.
	/// </summary>
	public static double Delta(Requirement req, Dictionary<string, object> ExtraData)
	{
		double playerVal = 0;
		double deltaVal = req.Value;

		if (ExtraData.ContainsKey("BuildingLevel"))
		{
			return deltaVal - Convert.ToDouble(ExtraData["BuildingLevel"]);
		}
		if (!GameState.Map.Fixtures.ContainsKey(ExtraData["BuildingID"].ToString()))
		{
			return deltaVal - playerVal;
		}
		UpgradeData upgData = GameState.Map.Fixtures[ExtraData["BuildingID"].ToString()].Upgrade;
		if (upgData == null)
		{
			return deltaVal - playerVal;
		}
		playerVal = upgData.UpgradeLevel;
		return deltaVal - playerVal;
	}

	public static bool Check(Requirement req, Dictionary<string, object> ExtraData)
	{
		bool retVal = false;
		double playerVal = 0;

		// If BuildingLevel is provided, use it directly instead of checking GameState
		if (ExtraData.ContainsKey("BuildingLevel"))
		{
			playerVal = Convert.ToDouble(ExtraData["BuildingLevel"]);
		}
		else
		{
			// Without "BuildingLevel", "BuildingID" is required. A missing fixture or upgrade data
			// fails the check rather than comparing against 0.
			if (!GameState.Map.Fixtures.ContainsKey(ExtraData["BuildingID"].ToString()))
			{
				return retVal;
			}
			UpgradeData upgData = GameState.Map.Fixtures[ExtraData["BuildingID"].ToString()].Upgrade;
			if (upgData == null)
			{
				return retVal;
			}
			playerVal = upgData.UpgradeLevel;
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

	/// <summary>
	/// Supplies the same level text as GetLocalizedString, as a substitution map instead of a
	/// finished string.
	/// </summary>
	public static Dictionary<string, string> GetLocSubs(Requirement req)
	{
		Dictionary<string, string> subs = new Dictionary<string, string>();
		subs["level"] = req.Value.ToString("N0");
		
		return subs;
	}

	public static string GetLocalizedString(Requirement req)
	{
		return JB.LocWithParams("requirement_buildinglevel", Hash.Create("level", req.Value.ToString("N0")));
	}
}
