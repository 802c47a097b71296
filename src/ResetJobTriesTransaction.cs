/// <summary>
/// Resets the tries of a job at a building, for the gems the reset costs.
/// </summary>
public class ResetJobTriesTransaction : BaseTransaction
{
	public ResetJobTriesTransaction(string eId, string jobEtId)
	{
		this.Args["eId"] = eId;
		this.Args["jobEtId"] = jobEtId;
		this.Args["cost"] = ServiceLocator.JobManager.CostToResetJob(jobEtId);
	}
}
