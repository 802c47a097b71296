/// <summary>
/// Shows how many injured heroes lie in the hospital's beds; a tap opens the hospital's patients.
/// </summary>
public class HospitalInteraction : BaseInteraction
{
	public override string GetEntryText()
	{
		int count = this.Data.Hospital != null ? this.Data.Hospital.HospitalBeds.Count : 0;
		return JB.LocWithParams("interaction_hospital", Hash.Create("count", count.ToString()));
	}

	public override bool IsTappable
	{
		get { return this.Data.Hospital != null && this.Data.Hospital.HospitalBeds.Count > 0; }
	}

	public override void OnSelected()
	{
		if (this.IsTappable)
		{
			ServiceLocator.UIManager.OpenPopupImmediate<HospitalPopup>("HospitalPopup", true).Setup(this.Controller.EntityId);
		}
	}
}
