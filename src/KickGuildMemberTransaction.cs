using System.Collections.Generic;

/// <summary>
/// Removes a member from the guild; the guild handles the answer (Result).
/// </summary>
public class KickGuildMemberTransaction : BaseTransaction
{
	public GuildMember Member;

	public KickGuildMemberTransaction(GuildMember member)
	{
		this.Member = member;
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["UserId"] = member.UserId;
		this.Args["member"] = data;
	}

	protected override void OnResults()
	{
		GameState.Player.Guild.HandleGuildKickResponse(this);
	}
}
