using System.Collections.Generic;

/// <summary>
/// Starts a recruit at a portal building with the chosen heroes (entity ids); the server takes the
/// cost (the caller has spent it locally) and answers the building's Recruitment, with the hero it
/// yields.
/// </summary>
public class StartRecruitingTransaction : BaseTransaction
{
	private EntityPersistentData building;

	public StartRecruitingTransaction(EntityPersistentData building, string[] heroes, Dictionary<string, int> cost)
	{
		this.building = building;
		this.Args["buildingId"] = building.EntityId;
		this.Args["heroes"] = heroes;
		this.Args["cost"] = cost;
	}

	protected override void OnResults()
	{
		this.building.Load(this.ResultsRaw);
	}
}
