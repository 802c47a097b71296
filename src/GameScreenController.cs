/// <summary>
/// The screen controller of the game's one scene: the HUD is on while the town shows.
/// </summary>
public class GameScreenController : BaseScreenController
{
	public override bool HUDEnabled { get { return true; } }
}
