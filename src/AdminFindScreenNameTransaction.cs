/// <summary>
/// Developer tool: looks a player up by screen name (Found, UserId).
/// </summary>
public class AdminFindScreenNameTransaction : BaseTransaction
{
	public AdminFindScreenNameTransaction(string name)
	{
		this.Args["name"] = name;
		this.ScreenName = name;
	}

	protected override void OnResults()
	{
		this.Found = this.ResultsRaw.SafeGetBool("Found");
		this.UserId = this.ResultsRaw.SafeGetString("UserId");
	}
}
