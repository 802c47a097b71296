/// <summary>
/// Developer tool: saves a copy of the player's state (or its PvP part) under a name.
/// </summary>
public class AdminSaveBlobTransaction : BaseTransaction
{
	public bool Successful;

	public AdminSaveBlobTransaction(string name, bool pvp)
	{
		this.Args["name"] = name;
		this.Args["pvp"] = pvp;
		this.ScreenName = name;
	}

	protected override void OnResults()
	{
		this.Successful = this.ResultsRaw.SafeGetBool("Successful");
	}
}
