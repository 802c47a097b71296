/// <summary>
/// The forge: its entry opens the jobs screen (JobsPopup), also opened for a target item or job
/// from elsewhere through ShowPopup.
/// </summary>
public class ForgeInteraction : BaseInteraction
{
	public override string GetEntryText()
	{
		return JB.Loc("interaction_forge");
	}

	public override bool IsTappable
	{
		get { return true; }
	}

	public override void OnSelected()
	{
		this.ShowPopup(null);
	}

	public void ShowPopup(string targetJob)
	{
		JobsPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<JobsPopup>("JobsPopup", true);
		popup.Init(this.Controller.EntityId, targetJob);
	}
}
