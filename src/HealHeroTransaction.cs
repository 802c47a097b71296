/// <summary>
/// Discharges a hero whose injury time is up from its hospital bed; the caller has discharged it
/// locally.
/// </summary>
public class HealHeroTransaction : BaseTransaction
{
	public HealHeroTransaction(string hospitalId, string heroId)
	{
		this.Args["hospitalId"] = hospitalId;
		this.Args["heroId"] = heroId;
	}
}
