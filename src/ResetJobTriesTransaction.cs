/// <summary>
/// Resets the tries of a job at a building.
/// </summary>
public class ResetJobTriesTransaction : BaseTransaction
{
	public ResetJobTriesTransaction(string eId, string jobEtId)
	{
		this.Args["eId"] = eId;
		this.Args["jobEtId"] = jobEtId;
	}
}
