/// <summary>
/// Developer tool: sends the player a premium currency message.
/// </summary>
public class AdminInboxResourceMessageTransaction : BaseTransaction
{
}
