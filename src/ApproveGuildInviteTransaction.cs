using System.Collections.Generic;

/// <summary>
/// Lets a player who asked to join into the guild; the guild handles the answer (Result).
/// </summary>
public class ApproveGuildInviteTransaction : BaseTransaction
{
	public GuildMember Invite;

	public ApproveGuildInviteTransaction(GuildMember invite)
	{
		this.Invite = invite;
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["UserId"] = invite.UserId;
		this.Args["invite"] = data;
	}

	protected override void OnResults()
	{
		GameState.Player.Guild.HandleGuildApprovalResponse(this);
	}
}
