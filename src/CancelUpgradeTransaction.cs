/// <summary>
/// Stops a building's upgrade, with the coin and upgrade materials it refunds; the caller has done
/// it locally.
/// </summary>
public class CancelUpgradeTransaction : BaseTransaction
{
	public CancelUpgradeTransaction(string entityId, double coinRefund, double upgradeMaterialsRefund)
	{
		this.Args["entityId"] = entityId;
		this.Args["coinRefund"] = coinRefund;
		this.Args["upgradeMaterialsRefund"] = upgradeMaterialsRefund;
	}
}
