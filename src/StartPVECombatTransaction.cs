using System.Collections.Generic;

/// <summary>
/// Starts a PvE combat with the given units.
/// </summary>
public class StartPVECombatTransaction : BaseTransaction
{
	public StartPVECombatTransaction(string entityTemplateId, List<string> unitIds)
	{
		this.Args["entityTemplateId"] = entityTemplateId;
		this.Args["unitIds"] = unitIds;
	}
}
