using System.Collections.Generic;

/// <summary>
/// Clears debris from the town, for what it consumes; the caller has done it locally.
/// </summary>
public class ExcavateTransaction : BaseTransaction
{
	public ExcavateTransaction(string entityId, Dictionary<string, int> cost)
	{
		this.Args["entityId"] = entityId;
		this.Args["cost"] = cost;
	}
}
