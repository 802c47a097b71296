/*
 * Passes when the combat entry in ExtraData matches the requirement's config id. Otherwise it
 * passes when the hero data in ExtraData passes the hero check for the same string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CombatEntryRequirement : Requirement
{
	public static bool Check(Requirement req, Dictionary<string, object> ExtraData)
	{
        return (ServiceLocator.CombatManager.CheckCombatConfigId(ExtraData["Entry"] as CombatEntryComponent, req.StringValue) ||
            RunHeroCheck(ExtraData["HeroData"] as EntityPersistentData, req.StringValue));
	}

	public static string GetLocalizedString(Requirement req)
	{
        return JB.Loc("requirement_undefined");
	}
}
