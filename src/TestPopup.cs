/// <summary>
/// Developer popup for trying the popup frame: shows who is playing, at which level.
/// </summary>
public class TestPopup : PopupBehavior
{
	public UILabel Body;

	public void Setup()
	{
		this.Body.text = GameState.Player.ScreenName + " " + GameState.Player.Level;
	}
}
