using System.Collections.Generic;

/// <summary>
/// A building that heals injured heroes, and what healing (and rushing it) requires.
/// </summary>
public class HospitalComponent : BaseComponent
{
	public RequirementCollection HealRequirements;

	public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
	{
		this.HealRequirements = new RequirementCollection();
		this.HealRequirements.Initialize(componentData.GetSubtree("HealRequirements"));
		base.InitializeComponent(entityName, componentData);
	}

	/// <summary>
	/// Seconds until the hero in this hospital is healed: its injury duration counted from the
	/// time it took its bed (seconds); the whole duration when it has no bed here.
	/// </summary>
	public int GetTimeRemaining(EntityPersistentData hospital, EntityPersistentData hero)
	{
		double bedTime;
		if (hospital.Hospital == null || !hospital.Hospital.HospitalBeds.TryGetValue(hero.EntityId, out bedTime))
		{
			return (int)hero.Stats.InjuryDuration;
		}
		double now = ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0;
		return (int)System.Math.Ceiling(hero.Stats.InjuryDuration - (now - bedTime));
	}
}
