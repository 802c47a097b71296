/// <summary>
/// Prices finishing an upgrade now: the time it still needs, in gems.
/// </summary>
public static class RushUtil
{
	public const string TIME_RESOURCE = "e_resource_time_seconds";

	/// <summary>
	/// The upgrading building that is cheapest to finish now (null when none upgrades).
	/// </summary>
	public static EntityPersistentData GetCheapestRushBuilding()
	{
		EntityPersistentData cheapest = null;
		foreach (EntityPersistentData fixture in GameState.Map.Fixtures.Values)
		{
			if (fixture.Upgrade != null && fixture.Upgrade.IsUpgrading() && (cheapest == null || fixture.Upgrade.UpgradeCompleteTime < cheapest.Upgrade.UpgradeCompleteTime))
			{
				cheapest = fixture;
			}
		}
		return cheapest;
	}

	public static int GetRushCost(EntityPersistentData fixture)
	{
		double secondsLeft = fixture.Upgrade.UpgradeCompleteTime - ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0;
		return ServiceLocator.PremiumCurrencyManager.GetGemCostForResource(TIME_RESOURCE, (int)System.Math.Ceiling(secondsLeft));
	}

	public static int GetCheapestRushBuildingCost()
	{
		EntityPersistentData fixture = GetCheapestRushBuilding();
		return fixture == null ? 0 : GetRushCost(fixture);
	}

	public static string GetCheapestRushBuildingName()
	{
		EntityPersistentData fixture = GetCheapestRushBuilding();
		return fixture == null ? string.Empty : JB.GetEntityFriendlyName(fixture.EntityTemplateId);
	}
}
