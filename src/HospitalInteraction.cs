/// <summary>
/// Shows how many injured heroes lie in the hospital's beds.
/// </summary>
public class HospitalInteraction : BaseInteraction
{
	public override string GetEntryText()
	{
		int count = this.Data.Hospital != null ? this.Data.Hospital.HospitalBeds.Count : 0;
		return JB.LocWithParams("interaction_hospital", Hash.Create("count", count.ToString()));
	}
}
