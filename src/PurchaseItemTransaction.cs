using System;
using System.Collections.Generic;

/// <summary>
/// Buys a shop item for soft currency: the server takes the cost from the wallet and counts the
/// purchase; the caller has spent it locally. A grant goes with it: "refill" (resource to amount
/// added: a refill, an item's resource grants),
/// "shieldSeconds" or "fixture" (a building put on the map). The server answers with the items it
/// rolled for the item (a crate's), granted there.
/// </summary>
public class PurchaseItemTransaction : BaseTransaction
{
	public Dictionary<string, int> Items = new Dictionary<string, int>();

	public PurchaseItemTransaction(string entityId, Dictionary<string, int> cost, string grantKey = null, object grant = null)
	{
		this.Args["entityId"] = entityId;
		this.Args["cost"] = cost;
		if (grantKey != null)
		{
			this.Args[grantKey] = grant;
		}
	}

	protected override void OnResults()
	{
		foreach (KeyValuePair<string, object> item in this.ResultsRaw.GetSubtree("Items") ?? new Dictionary<string, object>())
		{
			this.Items[item.Key] = Convert.ToInt32(item.Value);
		}
	}
}
