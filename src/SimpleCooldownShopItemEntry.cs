/// <summary>
/// A shop item that can't be bought again while its "Cooldown" requirements fail (e.g. a shield
/// still up): the buy button is off and the error timer line says why.
/// </summary>
public class SimpleCooldownShopItemEntry : SimpleShopItemEntry
{
	protected override void SetDefaultState()
	{
		base.SetDefaultState();
		bool cooling = this.sc.ShopRequirements.HasRequirements("Cooldown") && !this.sc.ShopRequirements.Check("Cooldown").Success;
		this.BuyButton.isEnabled = !cooling;
		this.ErrorTimerTxt.text = cooling ? this.sc.ShopRequirements.GetLocalizedMessage("Cooldown") : string.Empty;
	}
}
