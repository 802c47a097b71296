using System.Collections.Generic;

/// <summary>
/// Claims the daily bonus of a server day: a resource amount, or a new hero; the caller has
/// granted it locally.
/// </summary>
public class ClaimDailyBonusTransaction : BaseTransaction
{
	public ClaimDailyBonusTransaction(int day, DailyBonusElement element, EntityPersistentData hero)
	{
		this.Args["day"] = day;
		this.Args["key"] = element.Key;
		this.Args["quantity"] = element.Quantity;
		if (hero != null)
		{
			this.Args["hero"] = new Dictionary<string, object> {
				{ "EntityId", hero.EntityId }, { "EntityTemplateId", hero.EntityTemplateId },
				{ "Stats", new Dictionary<string, object> { { "XP", hero.Stats.XP }, { "EvolveLevel", hero.Stats.EvolveLevel }, { "EquipmentLevel", hero.Stats.EquipmentLevel } } } };
		}
	}
}
