/// <summary>
/// Binds the stored account to this device again; the server hands out a new token, which is kept.
/// </summary>
public class RebindPlatformIdTransaction : BaseTransaction
{
	protected override void OnResults()
	{
		this.UserId = this.ResultsRaw.SafeGetString("UserId");
		GameState.Authentication.AuthenticationToken = this.ResultsRaw.SafeGetString("AuthToken");
		ServiceLocator.userIdManager.recordAccountCredentials(this.UserId, GameState.Authentication.AuthenticationToken);
	}
}
