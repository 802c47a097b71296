/// <summary>
/// Moves a hero into storage from a building.
/// </summary>
public class StoreHeroTransaction : BaseTransaction
{
	public StoreHeroTransaction(string entityId, string sourceBuilding, string residentId)
	{
		this.Args["entityId"] = entityId;
		this.Args["sourceBuilding"] = sourceBuilding;
		this.Args["residentId"] = residentId;
	}
}
