/// <summary>
/// Developer tool: sets every resource of the player to zero.
/// </summary>
public class AdminZeroMeTransaction : BaseTransaction
{
}
