/// <summary>
/// Developer tool: sends the player a hero message.
/// </summary>
public class AdminInboxHeroMessageTransaction : BaseTransaction
{
}
