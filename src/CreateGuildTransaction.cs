/// <summary>
/// Founds a guild with the player as its master; the reply makes it the player's guild.
/// </summary>
public class CreateGuildTransaction : BaseTransaction
{
	public CreateGuildTransaction(string name, string icon, string iconColor, string banner, string missionDescription, string visibility, int minTrophies, string background)
	{
		this.Args["name"] = name;
		this.Args["icon"] = icon;
		this.Args["iconColor"] = iconColor;
		this.Args["banner"] = banner;
		this.Args["missionDescription"] = missionDescription;
		this.Args["visibility"] = visibility;
		this.Args["minTrophies"] = minTrophies;
		this.Args["background"] = background;
	}

	protected override void OnResults()
	{
		GameState.Player.Guild = GuildLoadTransaction.LoadGuild(this.ResultsRaw);
	}
}
