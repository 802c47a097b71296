/// <summary>
/// Shows the building's fuel against its maximum.
/// </summary>
public class BuildingEnergyInteraction : BaseInteraction
{
	public override string GetEntryText()
	{
		BuildingEnergyComponent energy = (BuildingEnergyComponent)this.Source;
		return JB.LocWithParams("interaction_energy", Hash.Create("count", energy.GetCurrentValue(this.Data).ToString("N0"), "capacity", energy.MaxEnergy.ToString("N0")));
	}
}
