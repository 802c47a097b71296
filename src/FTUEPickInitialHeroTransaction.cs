using System.Collections.Generic;

/// <summary>
/// Gives the player the starting hero picked in the tutorial; the caller has added it locally.
/// </summary>
public class FTUEPickInitialHeroTransaction : BaseTransaction
{
	public FTUEPickInitialHeroTransaction(EntityPersistentData hero)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["EntityId"] = hero.EntityId;
		data["EntityTemplateId"] = hero.EntityTemplateId;
		this.Args["hero"] = data;
	}
}
