using System;
using System.Collections.Generic;

/// <summary>
/// Opens a treasure chest sent to the inbox: the server grants its contents, which come back as
/// the purchase results the shop's results popup shows.
/// </summary>
public class ClaimTreasureChestInboxTransaction : BaseTransaction
{
	public string EntityTemplateId;
	public ShopPurchaseResults PurchaseResults;

	public ClaimTreasureChestInboxTransaction(string resourceId, string messageId)
	{
		this.Args["resourceId"] = resourceId;
		this.Args["messageId"] = messageId;
	}

	protected override void OnResults()
	{
		this.EntityTemplateId = this.ResultsRaw.SafeGetString("EntityTemplateId");
		Dictionary<string, int> items = new Dictionary<string, int>();
		foreach (KeyValuePair<string, object> item in this.ResultsRaw.GetSubtree("Items"))
		{
			items[item.Key] = Convert.ToInt32(item.Value);
			GameState.Player.GrantResource(item.Key, items[item.Key]);
		}
		this.PurchaseResults = new ShopPurchaseResults();
		this.PurchaseResults.EntityId = this.EntityTemplateId;
		this.PurchaseResults.Successful = true;
		this.PurchaseResults.Items = items;
		this.PurchaseResults.ItemsRaw = new List<Dictionary<string, int>> { items };
		this.PurchaseResults.Heroes = new Dictionary<string, EntityPersistentData>();
	}
}
