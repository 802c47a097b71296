/// <summary>
/// Developer tool: removes every debris fixture from the player's map.
/// </summary>
public class AdminClearAllDebrisTransaction : BaseTransaction
{
}
