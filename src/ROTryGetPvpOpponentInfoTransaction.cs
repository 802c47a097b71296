using System.Collections.Generic;

/// <summary>
/// Asks whether the attacker of a defense battle can be avenged now, and tells PvpManager: the
/// reason when not ("Online", "Shield", ...).
/// </summary>
public class ROTryGetPvpOpponentInfoTransaction : BaseTransaction
{
	private PvpBattleResult m_Battle;

	public ROTryGetPvpOpponentInfoTransaction(PvpBattleResult data)
	{
		m_Battle = data;
		Dictionary<string, object> battle = new Dictionary<string, object>();
		battle["AttackerId"] = data.AttackerId;
		battle["BattleTimestamp"] = data.BattleTimestamp;
		this.Args["data"] = battle;
	}

	protected override void OnResults()
	{
		if (this.ResultsRaw.SafeGetBool("Success"))
		{
			ServiceLocator.PvpManager.OnTryRevengeSuccess(m_Battle);
		}
		else
		{
			ServiceLocator.PvpManager.OnTryRevengeFailed(m_Battle, this.ResultsRaw.SafeGetString("Reason"));
		}
	}
}
