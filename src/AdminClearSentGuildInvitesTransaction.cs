/// <summary>
/// Developer tool: withdraws every guild join request the player has sent.
/// </summary>
public class AdminClearSentGuildInvitesTransaction : BaseTransaction
{
}
