/// <summary>
/// A building's upgrade is done: it becomes the upgrade's template, one level up. A rush pays
/// gemCost for it; the caller has done it locally.
/// </summary>
public class CompleteUpgradeTransaction : BaseTransaction
{
	public CompleteUpgradeTransaction(string entityId, string upgradeEntityTemplateId, int gemCost)
	{
		this.Args["entityId"] = entityId;
		this.Args["upgradeEntityTemplateId"] = upgradeEntityTemplateId;
		this.Args["gemCost"] = gemCost;
	}
}
