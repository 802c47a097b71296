/// <summary>
/// Developer tool: grows cleared debris back.
/// </summary>
public class AdminRegrowTransaction : BaseTransaction
{
}
