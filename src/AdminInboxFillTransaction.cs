/// <summary>
/// Developer tool: sends the player a handful of resource messages.
/// </summary>
public class AdminInboxFillTransaction : BaseTransaction
{
}
