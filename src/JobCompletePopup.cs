/// <summary>
/// A job under way, then its result once the server has rolled it (GetResult); Repeat runs the
/// same job again from the jobs screen.
/// </summary>
public class JobCompletePopup : PopupBehavior
{
	public UILabel ResultLabel;
	[System.NonSerialized] public bool SkipOpenAnimation;

	protected JobsPopup jobPop;
	protected string eId;
	protected string jobEtId;

	public string ResultId { get; protected set; }

	public void Init(JobsPopup jobPop, string eId, string jobEtId)
	{
		this.jobPop = jobPop;
		this.eId = eId;
		this.jobEtId = jobEtId;
		this.ResultLabel.text = JB.Loc("jobs_working");
		ServiceLocator.UIManager.OnPopupReady(this);
	}

	public override void PlayOpenAnim()
	{
		if (!this.SkipOpenAnimation)
		{
			base.PlayOpenAnim();
		}
	}

	public void GetResult(string resultId)
	{
		this.ResultId = resultId;
		this.ResultLabel.text = JB.LocWithParams("jobs_result", Hash.Create("item", JB.Loc(resultId, "Items")));
		if (this.jobPop != null)
		{
			this.jobPop.Refresh();
		}
	}

	public void OnRepeatClick()
	{
		if (this.ResultId != null)
		{
			this.Close();
			ServiceLocator.JobManager.StartJob(this.eId, this.jobEtId, this.jobPop, true);
		}
	}
}
