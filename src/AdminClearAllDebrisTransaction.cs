/// <summary>
/// Developer tool: removes every debris fixture from the player's map; the town shows the
/// server's answer.
/// </summary>
public class AdminClearAllDebrisTransaction : BaseTransaction
{
	protected override void OnResults()
	{
		GameState.UpdateInteractive(true);
	}
}
