/// <summary>
/// Callback taking the sigil selection item that was clicked.
/// </summary>
public delegate void GuildSigilItemClickHandler(GuildSigilSelectItem item);
