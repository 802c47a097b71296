/*
 * Holds one purchase record parsed from a server dictionary. Fields are set only for keys that are
 * present, except verified, which resets to false when its key is missing.
 */
using System;
using System.Collections.Generic;

public class PurchaseOrder
{
	public string transactionId;
	public string skuName;
	public long processedOn;
	public bool verified;

	public PurchaseOrder()
	{
	}

	public void loadFromServerData(Dictionary<string, object> data)
	{
		if (data.ContainsKey("TransactionId"))
		{
			// A non-string id becomes null.
			this.transactionId = data["TransactionId"] as string;
		}

		if (data.ContainsKey("Sku"))
		{
			this.skuName = data["Sku"] as string;
		}

		if (data.ContainsKey("verified"))
		{
			this.verified = Convert.ToBoolean(data["verified"]);
		}
		else
		{
			this.verified = false;
		}

		if (data.ContainsKey("Date"))
		{
			this.processedOn = Convert.ToInt64(data["Date"]);
		}
	}
}
