/// <summary>
/// A pack sold for real money in the platform's store: its product id, price text and the premium
/// currency it gives, its icon and banner text, and the triggers run for its other contents.
/// </summary>
public class InAppPurchaseComponent : BaseComponent
{
	public string SkuName;
	public string FormattedPrice;
	public string CurrencySymbol;
	public float DefaultMSRP;
	public int PremiumCurrencyAmount;
	public bool Hidden;
	public string BannerLoc;
	public string IconName;
	public TriggerData[] Contents;
}
