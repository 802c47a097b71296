/// <summary>
/// Shows the cauldron's best efficiency rate (per thousand).
/// </summary>
public class CauldronInteraction : BaseInteraction
{
	public override string GetEntryText()
	{
		return JB.LocWithParams("info_efficiency_rate", Hash.Create("rate", (((CauldronComponent)this.Source).GetMaxEfficiencyRate() * 1000).ToString("N0")));
	}
}
