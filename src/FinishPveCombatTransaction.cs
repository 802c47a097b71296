using System.Collections.Generic;

/// <summary>
/// Ends the started PvE combat; a victory brings the combat's loot.
/// </summary>
public class FinishPveCombatTransaction : BaseTransaction
{
	public FinishPveCombatTransaction(string combatEntityTemplateId, bool isVictorious)
	{
		this.Args["combatEntityTemplateId"] = combatEntityTemplateId;
		this.Args["isVictorious"] = isVictorious;
		Dictionary<string, double> loot = new Dictionary<string, double>();
		foreach (CombatLootElement item in ServiceLocator.EntityTemplates.getEntityTemplateByName(combatEntityTemplateId).GetComponent<CombatComponent>().Loot)
		{
			loot[item.Name] = isVictorious ? item.Amount : 0;
		}
		this.Args["loot"] = loot;
	}
}
