using System.Collections.Generic;

/// <summary>
/// Keeps the player's preferred attack leaders and troops.
/// </summary>
public class RecordPreferredAttackConfiguration : BaseTransaction
{
	public RecordPreferredAttackConfiguration(List<string> leaders, List<string> troops)
	{
		this.Args["leaders"] = leaders;
		this.Args["troops"] = troops;
	}
}
