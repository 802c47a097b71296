/// <summary>
/// Callback taking the result string of a guild map unlock.
/// </summary>
public delegate void GuildMapUnlockResponseHandler(string result);
