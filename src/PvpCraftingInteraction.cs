/// <summary>
/// Shows the barracks' stored units against its slots.
/// </summary>
public class PvpCraftingInteraction : BaseInteraction
{
	public override string GetEntryText()
	{
		double stored = this.Data.PvpCrafting != null ? this.Data.PvpCrafting.NumSlotsStored : 0;
		return JB.LocWithParams("interaction_units", Hash.Create("count", stored.ToString("N0"), "capacity", ((PvpCraftingComponent)this.Source).StorageSlots.ToString()));
	}
}
