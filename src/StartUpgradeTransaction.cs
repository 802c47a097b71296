using System.Collections.Generic;

/// <summary>
/// Starts a building's upgrade: what it consumes and when it completes (seconds); the caller has
/// spent it locally.
/// </summary>
public class StartUpgradeTransaction : BaseTransaction
{
	public StartUpgradeTransaction(string entityId, Dictionary<string, int> cost, double upgradeCompleteTime)
	{
		this.Args["entityId"] = entityId;
		this.Args["cost"] = cost;
		this.Args["upgradeCompleteTime"] = upgradeCompleteTime;
	}
}
