/// <summary>
/// Developer tool: grows cleared debris back; the town shows the server's answer.
/// </summary>
public class AdminRegrowTransaction : BaseTransaction
{
	protected override void OnResults()
	{
		GameState.UpdateInteractive(true);
	}
}
