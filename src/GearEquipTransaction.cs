/// <summary>
/// Equips a gear item on a hero's slot; the caller has done it locally.
/// </summary>
public class GearEquipTransaction : BaseTransaction
{
	public GearEquipTransaction(string gearId, string heroId, int slot)
	{
		this.Args["gearId"] = gearId;
		this.Args["heroId"] = heroId;
		this.Args["slot"] = slot;
	}
}
