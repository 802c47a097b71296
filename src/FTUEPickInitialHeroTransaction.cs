using System.Collections.Generic;

/// <summary>
/// Gives the player the starting hero picked in the tutorial, with the name given to it; the
/// caller has added it locally.
/// </summary>
public class FTUEPickInitialHeroTransaction : BaseTransaction
{
	public FTUEPickInitialHeroTransaction(EntityPersistentData hero)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["EntityId"] = hero.EntityId;
		data["EntityTemplateId"] = hero.EntityTemplateId;
		if (hero.Stats != null && !string.IsNullOrEmpty(hero.Stats.CustomName))
		{
			data["Stats"] = new Dictionary<string, object> { { "CustomName", hero.Stats.CustomName } };
		}
		this.Args["hero"] = data;
		// The house the pick unlocks (see FTUENameHeroPopup.CommitHeroSelect), kept with the player.
		string attribute = ServiceLocator.EntityTemplates.getEntityTemplateByName(hero.EntityTemplateId).GetComponent<StatisticsComponent>().PrimaryAttribute;
		this.Args["counter"] = "HouseOf" + (attribute == "Strength" || attribute == "Agility" ? attribute : "Intellect") + "Unlocked";
	}
}
