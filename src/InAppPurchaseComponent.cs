/// <summary>
/// A pack sold for real money in the platform's store: its product id, price text and the premium
/// currency it gives.
/// </summary>
public class InAppPurchaseComponent : BaseComponent
{
	public string SkuName;
	public string FormattedPrice;
	public string CurrencySymbol;
	public float DefaultMSRP;
	public int PremiumCurrencyAmount;
	public bool Hidden;
}
