/// <summary>
/// Finishes the seconds left of a quest, a recruit or a patient's healing now, for the gems those
/// seconds cost (the caller has paid them locally): kind is "quest" (entityId the quest), "recruit"
/// (the portal building) or "patient" (the hospital building, heroId the patient).
/// </summary>
public class RushTransaction : BaseTransaction
{
	public RushTransaction(string kind, string entityId, int seconds, string heroId = null)
	{
		this.Args["kind"] = kind;
		this.Args["entityId"] = entityId;
		this.Args["heroId"] = heroId;
		this.Args["seconds"] = seconds;
		this.Args["cost"] = ServiceLocator.PremiumCurrencyManager.GetGemCostForResource(RushUtil.TIME_RESOURCE, seconds);
	}
}
