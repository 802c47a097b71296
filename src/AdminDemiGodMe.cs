/// <summary>
/// Developer tool: fills every resource the player holds.
/// </summary>
public class AdminDemiGodMe : BaseTransaction
{
}
