/// <summary>
/// Hands a grant to the player: resources into the wallet (and their flyup), heroes into the
/// roster.
/// </summary>
public class Rewards
{
	public void DoGrant(Grant grant)
	{
		if (grant.GrantType == "HeroGrant")
		{
			for (int i = 0; i < (int)grant.Value; i++)
			{
				EntityPersistentData hero = ServiceLocator.EntityTemplates.createEntityByName(grant.EntityTemplateId).GetData();
				GameState.Player.Heroes[hero.EntityId] = hero;
			}
			return;
		}
		GameState.Player.GrantResource(grant.EntityTemplateId, grant.Value);
		ServiceLocator.EventManager.Track(grant.EntityTemplateId, (int)grant.Value, grant.Source ?? "Grant");
	}
}
