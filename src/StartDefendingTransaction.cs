using System.Collections.Generic;

/// <summary>
/// Sets the heroes defending a building.
/// </summary>
public class StartDefendingTransaction : BaseTransaction
{
	public StartDefendingTransaction(string buildingId, List<string> leaderIds, List<string> troopIds)
	{
		this.Args["buildingId"] = buildingId;
		this.Args["leaderIds"] = leaderIds;
		this.Args["troopIds"] = troopIds;
	}
}
