using System;

/// <summary>
/// Compares the player's amount of a resource with Value, without spending it.
/// </summary>
[Serializable]
public class ResourceRequirement : Requirement
{
	public static double Delta(Requirement req)
	{
		return req.Value - GameState.Player.GetResourceValue(req.CounterName);
	}

	public static bool Check(Requirement req)
	{
		return RunComparison(req.CheckType, GameState.Player.GetResourceValue(req.CounterName), req.Value);
	}

	public static string GetLocalizedString(Requirement req)
	{
		return JB.LocWithParams("requirement_resources", Hash.Create("resource", req.CounterName.FormatResourceAmount(req.Value)));
	}
}
