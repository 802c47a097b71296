using System.Collections.Generic;

/// <summary>
/// A hospital's beds: hero entity id to the time (seconds) its healing started, and to the
/// severity of its injury. A hero in a bed gets the injury time of its severity when the hospital
/// loads (the hero's own injury is reset when it loads).
/// </summary>
public class HospitalData : BaseComponentPersistentData
{
	public Dictionary<string, double> HospitalBeds = new Dictionary<string, double>();
	public Dictionary<string, string> Severities = new Dictionary<string, string>();

	public override void LoadPersistentData(Dictionary<string, object> componentData, EntityPersistentData bag)
	{
		base.LoadPersistentData(componentData, bag);
		foreach (KeyValuePair<string, string> bed in this.Severities)
		{
			EntityPersistentData hero;
			if (GameState.Player != null && GameState.Player.Heroes.TryGetValue(bed.Key, out hero) && this.HospitalBeds.ContainsKey(bed.Key))
			{
				hero.Stats.InjurySeverity = bed.Value;
				hero.Stats.InjuryDuration = ServiceLocator.GameTuningManager.GetInjuryTimeBySeverity(bed.Value);
			}
		}
	}
}
