/// <summary>
/// Gives a recruited hero (entity id) the name the player chose; the caller has named it locally.
/// </summary>
public class NameHeroTransaction : BaseTransaction
{
	public NameHeroTransaction(string buildingId, string entityId, string customName)
	{
		this.Args["buildingId"] = buildingId;
		this.Args["entityId"] = entityId;
		this.Args["customName"] = customName;
	}
}
