/// <summary>
/// Passes on the offered opponent, so the next search offers another.
/// </summary>
public class MatchmakingPassTransaction : BaseTransaction
{
	public MatchmakingPassTransaction(string opponentId, int defenderPower)
	{
		this.Args["opponentId"] = opponentId;
		this.Args["defenderPower"] = defenderPower;
	}
}
