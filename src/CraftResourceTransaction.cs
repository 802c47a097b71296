/// <summary>
/// Crafts one item for its recipe's cost; the caller has spent the recipe and granted the item
/// locally.
/// </summary>
public class CraftResourceTransaction : BaseTransaction
{
	public CraftResourceTransaction(string proposedEtID)
	{
		this.Args["proposedEtID"] = proposedEtID;
		this.Args["cost"] = ServiceLocator.EntityTemplates.getEntityTemplateByName(proposedEtID).GetComponent<ItemComponent>().Requirements.GetConsumeAmounts("Recipe");
	}
}
