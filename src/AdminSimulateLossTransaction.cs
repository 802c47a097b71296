/// <summary>
/// Developer tool: another player beats the player's base (a defense log entry, a shield).
/// </summary>
public class AdminSimulateLossTransaction : BaseTransaction
{
}
