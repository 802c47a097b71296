using System.Collections.Generic;

/// <summary>
/// Starts a PvE combat with the given units; it costs the combat's food.
/// </summary>
public class StartPVECombatTransaction : BaseTransaction
{
	public StartPVECombatTransaction(string entityTemplateId, List<string> unitIds)
	{
		this.Args["entityTemplateId"] = entityTemplateId;
		this.Args["unitIds"] = unitIds;
		this.Args["foodCost"] = ServiceLocator.EntityTemplates.getEntityTemplateByName(entityTemplateId).GetComponent<CombatComponent>().FoodRequired;
	}
}
