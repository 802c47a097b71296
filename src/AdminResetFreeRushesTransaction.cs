/// <summary>
/// Developer tool: gives the player's free rushes back.
/// </summary>
public class AdminResetFreeRushesTransaction : BaseTransaction
{
}
