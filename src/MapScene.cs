/// <summary>
/// The scene that shows a town's map.
/// </summary>
public class MapScene : BaseScene
{
	/// <summary>
	/// Brings every fixture's interactions up to date with the game state.
	/// </summary>
	public virtual void RefreshAllInteractions()
	{
	}
}
