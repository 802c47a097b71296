/// <summary>
/// A job a building does: how often a day, what it costs in materials and the loot it rolls.
/// </summary>
public class JobComponent : BaseComponent
{
	public int DailyCap;
	public double MaterialCost;
	public string LootTable;
}
