/*
 * Setup fills the labels once from a limited-time offer and reports the popup ready; the price
 * comes from the offer's IAP pack, blank when it has none.
 */
using System.Text;

/// <summary>
/// A limited-time offer: its title, description, contents, time left and the button to buy it
/// through the store.
/// </summary>
public class LTODetailsPopup : PopupBehavior
{
	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public UILabel ContentsLabel;
	public UILabel TimeLabel;
	public UILabel PriceLabel;

	protected LimitedTimeOfferComponent offer;

	public void Setup(LimitedTimeOfferComponent currentOffer)
	{
		this.offer = currentOffer;
		this.TitleLabel.text = currentOffer.LtoTitle;
		this.DescriptionLabel.text = currentOffer.Description;
		StringBuilder contents = new StringBuilder();
		foreach (LimitedTimeOfferComponent.LTOBundledItem item in currentOffer.Contents)
		{
			contents.Append(item.Description).Append('\n');
		}
		// Each description ends with a newline; the last one is trimmed so no empty line trails
		// the list.
		this.ContentsLabel.text = contents.ToString().TrimEnd('\n');
		InAppPurchaseComponent iap = currentOffer.IAP;
		this.PriceLabel.text = iap != null ? iap.FormattedPrice : string.Empty;
		this.Update();
		ServiceLocator.UIManager.OnPopupReady(this);
	}

	public void Update()
	{
		if (this.offer != null)
		{
			this.TimeLabel.text = Util.FormatTime(this.offer.SecondsRemaining, true);
		}
	}

	public void OnBuyClick()
	{
		// Close goes to LtoManager as the callback, with lto_popup and the offer's template id as
		// the purchase's source.
		ServiceLocator.LtoManager.BeginPurchaseLTO(this.offer, "lto_popup", this.offer.GetEntityTemplateId(), this.Close);
	}
}
