/// <summary>
/// Collects what the building has gathered since its last harvest.
/// </summary>
public class HarvestInteraction : BaseInteraction
{
	private HarvestComponent Harvest
	{
		get { return (HarvestComponent)this.Source; }
	}

	public override string GetEntryText()
	{
		// A building with no harvest data, or one that is upgrading, gets no entry text (null).
		if (this.Data.Harvest == null || this.Controller.IsUpgrading())
		{
			return null;
		}
		double amount = this.Harvest.GetCurrentHarvestValue(this.Data);
		return JB.LocWithParams("interaction_harvest", Hash.Create("amount", amount.ToString("N0"), "resource", JB.Loc(this.Harvest.HarvestResource, "Resources")));
	}

	public override bool IsTappable
	{
		get { return true; }
	}

	public override void OnSelected()
	{
		double amount = this.Harvest.GetCurrentHarvestValue(this.Data);
		// With nothing gathered yet, nothing is granted or sent, and the harvest time is left as
		// it was.
		if (amount <= 0)
		{
			return;
		}
		GameState.Player.GrantResource(this.Harvest.HarvestResource, amount);
		// The cast drops the fraction, so 12.7 gathered is tracked as 12 but granted as 12.7.
		ServiceLocator.EventManager.Track(this.Harvest.HarvestResource, (int)amount, "Harvest");
		// Set before the transaction is built, so the server gets the same new time the client now
		// counts from.
		this.Data.Harvest.LastHarvestTime = ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0;
		new HarvestTransaction(this.Data.EntityId, this.Harvest.HarvestResource, amount, this.Data.Harvest.LastHarvestTime).queue();
		ServiceLocator.UIManager.ShowResourceFlyup(this.Harvest.HarvestResource, amount);
		// With no TownHUD, the HUD sync is skipped.
		if (ServiceLocator.UIManager.TownHUD != null)
		{
			ServiceLocator.UIManager.TownHUD.SyncHUD(false);
		}
		this.UpdateInteraction();
	}
}
