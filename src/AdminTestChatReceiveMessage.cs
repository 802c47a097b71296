/// <summary>
/// Developer tool: asks the server for a test chat message.
/// </summary>
public class AdminTestChatReceiveMessage : BaseTransaction
{
}
