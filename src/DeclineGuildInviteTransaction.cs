using System.Collections.Generic;

/// <summary>
/// Turns down a player's request to join the guild; the caller has dropped the request locally.
/// </summary>
public class DeclineGuildInviteTransaction : BaseTransaction
{
	public GuildMember Invite;

	public DeclineGuildInviteTransaction(GuildMember invite)
	{
		this.Invite = invite;
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["UserId"] = invite.UserId;
		this.Args["invite"] = data;
	}
}
