/// <summary>
/// Tells the player that the first recruit at the building is free; the building's interaction
/// menu stays open behind it for the recruit.
/// </summary>
public class FirstRecruitFreePopup : PopupBehavior
{
	public UILabel Body;
	public InteractionController Controller;

	public void Setup(InteractionController ic)
	{
		this.Controller = ic;
		this.Body.text = JB.Loc("first_recruit_free");
	}

	public void OnOkClicked()
	{
		this.Close();
	}
}
