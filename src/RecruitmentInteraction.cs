/// <summary>
/// Shows the time left on the recruit under way, if any.
/// </summary>
public class RecruitmentInteraction : BaseInteraction
{
	public override string GetEntryText()
	{
		int left = ((RecruitmentComponent)this.Source).GetTimeRemaining(this.Data);
		return left > 0 ? JB.LocWithParams("interaction_recruiting", Hash.Create("time", ServiceLocator.time.SecondsToDhmsFormat(left))) : null;
	}
}
