/// <summary>
/// Developer tool: fills every resource the player holds; the HUD shows the server's answer.
/// </summary>
public class AdminDemiGodMe : BaseTransaction
{
	protected override void OnResults()
	{
		MapScene.SyncTownHUD();
	}
}
