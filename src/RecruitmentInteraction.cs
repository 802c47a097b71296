/// <summary>
/// Shows the time left on the recruit under way; a finished recruit is collected, and a building
/// holding no recruit offers the recruiting portal instead.
/// </summary>
public class RecruitmentInteraction : BaseInteraction
{
	protected bool HasRecruit
	{
		get { return this.Data.Recruitment != null && this.Data.Recruitment.HeroResult != null; }
	}

	public override string GetEntryText()
	{
		int left = ((RecruitmentComponent)this.Source).GetTimeRemaining(this.Data);
		return left > 0 ? JB.LocWithParams("interaction_recruiting", Hash.Create("time", ServiceLocator.time.SecondsToDhmsFormat(left))) : this.HasRecruit ? JB.Loc("interaction_collect_hero") : JB.Loc("interaction_recruit");
	}

	public override bool IsTappable
	{
		get { return !this.HasRecruit || ((RecruitmentComponent)this.Source).GetTimeRemaining(this.Data) <= 0; }
	}

	public override void OnSelected()
	{
		if (this.HasRecruit)
		{
			ServiceLocator.RecruitmentManager.CollectRecruit(this.Controller);
		}
		else
		{
			ServiceLocator.UIManager.OpenPopupImmediate<RecruitmentPopup>("BuildingRecruitPopup", true).Setup(this.Controller);
		}
	}
}
