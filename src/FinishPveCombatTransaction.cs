/// <summary>
/// Ends the started PvE combat.
/// </summary>
public class FinishPveCombatTransaction : BaseTransaction
{
	public FinishPveCombatTransaction(string combatEntityTemplateId, bool isVictorious)
	{
		this.Args["combatEntityTemplateId"] = combatEntityTemplateId;
		this.Args["isVictorious"] = isVictorious;
	}
}
