/// <summary>
/// Ends the started PvP battle: trophies and loot move, the defender's log gets the result.
/// </summary>
public class FinishCombatTransaction : BaseTransaction
{
	public FinishCombatTransaction(bool isVictorious)
	{
		this.Args["isVictorious"] = isVictorious;
	}
}
