/// <summary>
/// Developer tool: sends the player an event reward message.
/// </summary>
public class AdminInboxEventMessageTransaction : BaseTransaction
{
}
