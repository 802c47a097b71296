using System;

/// <summary>
/// A building's fuel: up to MaxEnergy, refilling one point every SecondsPerEnergy. The saved state
/// (BuildingEnergyData.CompletionTime) is when it is full again, in server seconds.
/// </summary>
public class BuildingEnergyComponent : BaseComponent
{
	public double MaxEnergy;
	public double SecondsPerEnergy = 1;

	public double GetCurrentValue(EntityPersistentData buildingData)
	{
		double missing = buildingData.BuildingEnergy == null ? 0 : Math.Max(0, buildingData.BuildingEnergy.CompletionTime - Now()) / this.SecondsPerEnergy;
		return Math.Max(0, Math.Floor(this.MaxEnergy - missing));
	}

	/// <summary>
	/// Adds (or with a negative amount spends) energy; the refill moves accordingly and never
	/// goes past full.
	/// </summary>
	public void GrantEnergy(EntityPersistentData buildingData, double amount)
	{
		if (buildingData.BuildingEnergy == null)
		{
			buildingData.BuildingEnergy = new BuildingEnergyData();
		}
		double full = Math.Max(buildingData.BuildingEnergy.CompletionTime, Now()) - amount * this.SecondsPerEnergy;
		buildingData.BuildingEnergy.CompletionTime = Math.Max(full, Now());
	}

	private static double Now()
	{
		return ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0;
	}
}
