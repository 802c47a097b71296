/// <summary>
/// Developer tool: makes every harvest on the map ready.
/// </summary>
public class AdminHarvestReadyTransaction : BaseTransaction
{
}
