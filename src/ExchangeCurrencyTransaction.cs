/// <summary>
/// Buys an amount of a resource with premium currency; the caller has done it locally. A purchase
/// at the resource's first-purchase rate ends that rate (its "_purchased_discount" counter).
/// </summary>
public class ExchangeCurrencyTransaction : BaseTransaction
{
	public ExchangeCurrencyTransaction(string resource, int resourceAmount)
	{
		this.Args["resource"] = resource;
		this.Args["resourceAmount"] = resourceAmount;
		ResourceComponent rc = ServiceLocator.EntityTemplates.getEntityTemplateByName(resource).GetComponent<ResourceComponent>();
		if (rc != null && rc.hasRelevantInitialPricing)
		{
			GameState.Player.incrementCounter(resource + "_purchased_discount");
		}
	}
}
