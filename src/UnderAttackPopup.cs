/// <summary>
/// Tells the player that their town is being attacked right now, so they cannot play until the
/// fight is over.
/// </summary>
public class UnderAttackPopup : PopupBehavior
{
	public UILabel Body;

	public void Setup()
	{
		this.Body.text = JB.Loc("pvp_under_attack");
	}

	public override bool IsLockedPopup()
	{
		return true;
	}
}
