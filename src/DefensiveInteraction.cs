/// <summary>
/// Shows the building's defenders against how many it takes (PvpManager refreshes it); a tap
/// opens the defense's roster.
/// </summary>
public class DefensiveInteraction : BaseInteraction
{
	public override string GetEntryText()
	{
		int count = this.Data.Defensive != null ? this.Data.Defensive.HeroIds.Count : 0;
		return JB.LocWithParams("interaction_defenders", Hash.Create("count", count.ToString(), "capacity", ((DefensiveComponent)this.Source).DefenderCount.ToString()));
	}

	public override bool IsTappable
	{
		get { return true; }
	}

	// A tap opens the defense's roster for this building.
	public override void OnSelected()
	{
		ConfigureDefensePopup popup = ServiceLocator.UIManager.OpenPopupImmediate<ConfigureDefensePopup>("ConfigureDefensePopup", true, true);
		popup.Setup(this.Controller);
	}
}
