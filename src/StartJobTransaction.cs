/// <summary>
/// Starts a job at a building.
/// </summary>
public class StartJobTransaction : BaseTransaction
{
	public StartJobTransaction(string eId, string jobEtId)
	{
		this.Args["eId"] = eId;
		this.Args["jobEtId"] = jobEtId;
	}
}
