using System.Collections.Generic;

/// <summary>
/// Buys a shop item for soft currency: the server takes the cost from the wallet and counts the
/// purchase; the caller has spent it locally. A grant goes with it: "refill" (resource to amount),
/// "shieldSeconds" or "fixture" (a building put on the map).
/// </summary>
public class PurchaseItemTransaction : BaseTransaction
{
	public PurchaseItemTransaction(string entityId, Dictionary<string, int> cost, string grantKey = null, object grant = null)
	{
		this.Args["entityId"] = entityId;
		this.Args["cost"] = cost;
		if (grantKey != null)
		{
			this.Args[grantKey] = grant;
		}
	}
}
