/// <summary>
/// Joins a guild, or asks to. ErrorMessage holds the server's answer: "OK" (joined: the guild
/// becomes the player's), "Pending" (a request waits for the guild), or why not.
/// </summary>
public class JoinGuildTransaction : BaseTransaction
{
	public string GuildId;
	public string GuildName;

	public JoinGuildTransaction(string guildId, string guildName)
	{
		this.GuildId = guildId;
		this.GuildName = guildName;
		this.Args["guildId"] = guildId;
	}

	protected override void OnResults()
	{
		this.ErrorMessage = this.Result;
		if (this.Result == "OK")
		{
			GameState.Player.Guild = GuildLoadTransaction.LoadGuild(this.ResultsRaw);
		}
	}
}
