/// <summary>
/// Hands a purchase the store reported paid to the server, which grants the pack's premium
/// currency there and answers with the order it kept.
/// </summary>
public class VerifyPurchaseTransaction : BaseTransaction
{
	public PurchaseOrder Order = new PurchaseOrder();

	public VerifyPurchaseTransaction(string sku, string transactionId, int premiumAmount)
	{
		this.Args["sku"] = sku;
		this.Args["transactionId"] = transactionId;
		this.Args["premium"] = premiumAmount;
	}

	protected override void OnResults()
	{
		this.Order.loadFromServerData(this.ResultsRaw.GetSubtree("Order"));
	}
}
