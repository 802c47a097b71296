/// <summary>
/// Changes the player's guild (sigil, description, join policy, honor needed); the reply carries
/// the guild, which becomes the player's.
/// </summary>
public class EditGuildTransaction : BaseTransaction
{
	public EditGuildTransaction(string icon, string iconColor, string banner, string missionDescription, string visibility, int minTrophies)
	{
		this.Args["icon"] = icon;
		this.Args["iconColor"] = iconColor;
		this.Args["banner"] = banner;
		this.Args["missionDescription"] = missionDescription;
		this.Args["visibility"] = visibility;
		this.Args["minTrophies"] = minTrophies;
	}

	protected override void OnResults()
	{
		GameState.Player.Guild = GuildLoadTransaction.LoadGuild(this.ResultsRaw);
	}
}
