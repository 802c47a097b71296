/// <summary>
/// Asks for an opponent to attack: a named one (revenge) or the server's pick. The callers read
/// the opponent from ResultsRaw; "inspectMessage" there means none was found.
/// </summary>
public class MatchmakingInspectTransaction : BaseTransaction
{
	public MatchmakingInspectTransaction(string opponentId)
	{
		this.Args["opponentId"] = opponentId;
	}

	public MatchmakingInspectTransaction(string opponentId, bool isFirst)
	{
		this.Args["opponentId"] = opponentId;
		this.Args["isFirst"] = isFirst;
	}
}
