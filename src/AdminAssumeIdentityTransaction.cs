/// <summary>
/// Developer tool: finds a player by screen name and hands out that account's credentials
/// (UserId, AuthHash), so the game can restart as that player.
/// </summary>
public class AdminAssumeIdentityTransaction : BaseTransaction
{
	public string AuthHash;

	public AdminAssumeIdentityTransaction(string name)
	{
		this.Args["name"] = name;
		this.ScreenName = name;
	}

	protected override void OnResults()
	{
		this.Found = this.ResultsRaw.SafeGetBool("Found");
		this.UserId = this.ResultsRaw.SafeGetString("UserId");
		this.AuthHash = this.ResultsRaw.SafeGetString("AuthHash");
	}
}
