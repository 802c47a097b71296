/// <summary>
/// Shows the time left on the recruit under way; a building holding no recruit offers the
/// recruiting portal instead.
/// </summary>
public class RecruitmentInteraction : BaseInteraction
{
	public override string GetEntryText()
	{
		int left = ((RecruitmentComponent)this.Source).GetTimeRemaining(this.Data);
		return left > 0 ? JB.LocWithParams("interaction_recruiting", Hash.Create("time", ServiceLocator.time.SecondsToDhmsFormat(left))) : this.IsTappable ? JB.Loc("interaction_recruit") : null;
	}

	public override bool IsTappable
	{
		get { return this.Data.Recruitment == null || this.Data.Recruitment.HeroResult == null; }
	}

	public override void OnSelected()
	{
		if (this.IsTappable)
		{
			ServiceLocator.UIManager.OpenPopupImmediate<RecruitmentPopup>("BuildingRecruitPopup", true).Setup(this.Controller);
		}
	}
}
