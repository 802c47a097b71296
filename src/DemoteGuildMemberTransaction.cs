using System.Collections.Generic;

/// <summary>
/// Demotes a guild officer to member; the guild handles the answer (Result).
/// </summary>
public class DemoteGuildMemberTransaction : BaseTransaction
{
	public GuildMember Member;

	public DemoteGuildMemberTransaction(GuildMember member)
	{
		this.Member = member;
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["UserId"] = member.UserId;
		this.Args["member"] = data;
	}

	protected override void OnResults()
	{
		GameState.Player.Guild.HandleGuildDemoteResponse(this);
	}
}
