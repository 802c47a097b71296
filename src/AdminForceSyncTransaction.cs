/// <summary>
/// Developer tool: reloads the player and map from the server.
/// </summary>
public class AdminForceSyncTransaction : BaseTransaction
{
}
