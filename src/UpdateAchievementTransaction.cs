using System.Collections.Generic;

/// <summary>
/// Keeps an achievement counter's new value, and the achievements it completed with what they
/// granted; the caller has applied both locally.
/// </summary>
public class UpdateAchievementTransaction : BaseTransaction
{
	public UpdateAchievementTransaction(string counterName, double value, List<object> claimed, Dictionary<string, object> grants)
	{
		this.Args["counterName"] = counterName;
		this.Args["value"] = value;
		this.Args["claimed"] = claimed;
		this.Args["grants"] = grants;
	}
}
