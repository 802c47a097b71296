/// <summary>
/// Developer view of the limited-time offer the player is shown now (opened from either HUD's
/// developer panel).
/// </summary>
public class DeveloperLTOPopup : PopupBehavior
{
	public UILabel Offer;

	public void Setup(TownHUD hud)
	{
		this.Show();
	}

	public void Setup(PvpCombatHUD hud)
	{
		this.Show();
	}

	private void Show()
	{
		LimitedTimeOfferComponent offer = ServiceLocator.LtoManager.CurrentOffer;
		this.Offer.text = offer == null ? JB.Loc("lto_none") : JB.GetEntityFriendlyName(offer.EntityTemplateId);
	}
}
