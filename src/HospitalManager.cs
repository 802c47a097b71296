/// <summary>
/// Injured heroes and the hospitals that heal them. Found as ServiceLocator.HospitalManager.
/// </summary>
public class HospitalManager
{
	/// <summary>
	/// Heals the hero now for the gems its injury time left costs, and frees its bed in the
	/// hospital (when one is named).
	/// </summary>
	public bool RushPatient(string heroId, string hospitalId = null)
	{
		EntityPersistentData hero;
		if (!GameState.Player.Heroes.TryGetValue(heroId, out hero) || hero.Stats.InjuryDuration <= 0)
		{
			return false;
		}
		EntityPersistentData hospital = null;
		int remaining = (int)hero.Stats.InjuryDuration;
		if (hospitalId != null && GameState.Map.Fixtures.TryGetValue(hospitalId, out hospital) && hospital.Hospital != null)
		{
			remaining = ServiceLocator.EntityTemplates.getEntityTemplateByName(hospital.EntityTemplateId).GetComponent<HospitalComponent>().GetTimeRemaining(hospital, hero);
		}
		if (remaining > 0 && !HeroManager.PayGemsForTime(remaining))
		{
			return false;
		}
		if (hospital != null && hospital.Hospital != null)
		{
			new RushTransaction("patient", hospitalId, remaining, heroId).queue();
		}
		hero.Stats.InjuryDuration = 0;
		if (hospital != null && hospital.Hospital != null)
		{
			hospital.Hospital.HospitalBeds.Remove(heroId);
		}
		return true;
	}
}
