/// <summary>
/// A callback type taking one GuildColorSelectItem and returning nothing.
/// </summary>
public delegate void GuildColorItemClickHandler(GuildColorSelectItem item);
