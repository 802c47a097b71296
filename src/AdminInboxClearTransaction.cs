/// <summary>
/// Developer tool: empties the player's inbox.
/// </summary>
public class AdminInboxClearTransaction : BaseTransaction
{
}
