using System.Collections.Generic;

/// <summary>
/// Promotes a guild member (an officer's promotion hands over mastership); the guild handles the answer (Result).
/// </summary>
public class PromoteGuildMemberTransaction : BaseTransaction
{
	public GuildMember Member;

	public PromoteGuildMemberTransaction(GuildMember member)
	{
		this.Member = member;
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["UserId"] = member.UserId;
		this.Args["member"] = data;
	}

	protected override void OnResults()
	{
		GameState.Player.Guild.HandleGuildPromoteResponse(this);
	}
}
