/// <summary>
/// Starts a job at a building; the server keeps the building's fuel as spent (when it is full
/// again, seconds), rolls the job's loot and the result goes to the JobManager (Result: the item's
/// template id).
/// </summary>
public class StartJobTransaction : BaseTransaction
{
	public StartJobTransaction(string eId, string jobEtId)
	{
		this.Args["eId"] = eId;
		this.Args["jobEtId"] = jobEtId;
		BuildingEnergyData fuel = GameState.Map.Fixtures[eId].BuildingEnergy;
		this.Args["fuelFullTime"] = fuel != null ? fuel.CompletionTime : 0;
	}

	protected override void OnResults()
	{
		ServiceLocator.JobManager.HandleJobResult(this.Result);
	}
}
