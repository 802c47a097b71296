/// <summary>
/// Starts a job at a building; the server rolls the job's loot and the result goes to the
/// JobManager (Result: the item's template id).
/// </summary>
public class StartJobTransaction : BaseTransaction
{
	public StartJobTransaction(string eId, string jobEtId)
	{
		this.Args["eId"] = eId;
		this.Args["jobEtId"] = jobEtId;
	}

	protected override void OnResults()
	{
		ServiceLocator.JobManager.HandleJobResult(this.Result);
	}
}
