/// <summary>
/// Callback taking the guild member item that was clicked.
/// </summary>
public delegate void GuildMemberItemClickHandler(GuildMemberItem item);
