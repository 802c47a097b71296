// Stand-in for the platform's game-services sign-in (leaderboards, achievements): there is no
// platform account here, so the player is never signed in and reports go nowhere.
public class PlatformGamingNetworkManager
{
	public bool HasPlatformAccount
	{
		get { return false; }
	}

	public bool IsAuthenticated()
	{
		return false;
	}

	public bool IsSignedIn()
	{
		return false;
	}

	public void HardAuthenticate()
	{
	}

	public void ReportScore(long score)
	{
	}

	public void ResetAchievements()
	{
	}
}
