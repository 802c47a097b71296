/// <summary>
/// A building's energy refill (EntityPersistentData.BuildingEnergy): when it is full, in seconds.
/// </summary>
public class BuildingEnergyData : BaseComponentPersistentData
{
	public double CompletionTime;
}
