/// <summary>
/// Leaves the player's guild (a guild left empty is gone).
/// </summary>
public class LeaveGuildTransaction : BaseTransaction
{
	protected override void OnResults()
	{
		GameState.Player.Guild = null;
	}
}
