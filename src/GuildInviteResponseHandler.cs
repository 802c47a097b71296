/// <summary>
/// Callback taking a guild invite and the result of responding to it.
/// </summary>
public delegate void GuildInviteResponseHandler(GuildMember invite, string result);
