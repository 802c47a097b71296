/// <summary>
/// Buys an amount of a resource with premium currency; the caller has done it locally.
/// </summary>
public class ExchangeCurrencyTransaction : BaseTransaction
{
	public ExchangeCurrencyTransaction(string resource, int resourceAmount)
	{
		this.Args["resource"] = resource;
		this.Args["resourceAmount"] = resourceAmount;
	}
}
