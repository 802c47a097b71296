/// <summary>
/// A callback type given a guild member and a result string.
/// </summary>
public delegate void GuildActionResponseHandler(GuildMember member, string result);
