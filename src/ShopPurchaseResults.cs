using System.Collections.Generic;

/// <summary>
/// Implementation of IPurchaseResult for cleaner processing of results coming back from
/// PurchaseICon and IAP puchases.
/// </summary>
public class ShopPurchaseResults : IPurchaseHeroesResult, IPurchaseResult
{
    public string EntityId { get; set; }
    public bool Successful  { get; set; }
    public bool Cancelled  { get; set; }
    public string Message  { get; set; }
    public Dictionary<string, int> Items  { get; set; }
    public List<Dictionary<string, int>> ItemsRaw  { get; set; }

    public Dictionary<string, EntityPersistentData> Heroes  { get; set; }
}
