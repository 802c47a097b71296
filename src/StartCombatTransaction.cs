using System.Collections.Generic;

/// <summary>
/// Starts the PvP battle against the inspected opponent (a revenge marks the avenged battle); it
/// costs the food of the garrison's level, as the client spends it.
/// </summary>
public class StartCombatTransaction : BaseTransaction
{
	public StartCombatTransaction(string opponentId, int defenderPower, List<string> heroList, List<string> unitIds, Dictionary<string, int> attackUnits, bool isRevenge, double revengeTimestamp)
	{
		this.Args["opponentId"] = opponentId;
		this.Args["defenderPower"] = defenderPower;
		this.Args["heroList"] = heroList;
		this.Args["unitIds"] = unitIds;
		this.Args["attackUnits"] = attackUnits;
		this.Args["isRevenge"] = isRevenge;
		this.Args["revengeTimestamp"] = revengeTimestamp;
		this.Args["foodCost"] = ServiceLocator.GameTuningManager.GetFindOpponentFoodCost((int)GameState.Player.GetCounterValue("GarrisonLevel"));
	}
}
