/// <summary>
/// Developer tool: forgets which limited-time offers the player has seen.
/// </summary>
public class AdminClearLTOStateTransaction : BaseTransaction
{
}
