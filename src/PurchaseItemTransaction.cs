using System.Collections.Generic;

/// <summary>
/// Buys a shop item for soft currency: the server takes the cost from the wallet and counts the
/// purchase; the caller has spent it locally.
/// </summary>
public class PurchaseItemTransaction : BaseTransaction
{
	public PurchaseItemTransaction(string entityId, Dictionary<string, int> cost)
	{
		this.Args["entityId"] = entityId;
		this.Args["cost"] = cost;
	}
}
