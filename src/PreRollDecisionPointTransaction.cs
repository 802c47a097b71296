/// <summary>
/// Has the server roll a decision point's loot ahead of the choice.
/// </summary>
public class PreRollDecisionPointTransaction : BaseTransaction
{
	public PreRollDecisionPointTransaction(string iD)
	{
		this.Args["iD"] = iD;
	}
}
