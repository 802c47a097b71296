/// <summary>
/// Developer tool: resets the player's daily counters.
/// </summary>
public class AdminResetDailyCountersTransaction : BaseTransaction
{
}
