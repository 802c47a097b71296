using System.Collections.Generic;

/// <summary>
/// A cauldron and its efficiency rates by level.
/// </summary>
public class CauldronComponent : BaseComponent
{
	public List<int> EfficiencyRates;

	/// <summary>
	/// The best of the rates, 0 with none.
	/// </summary>
	public int GetMaxEfficiencyRate()
	{
		int max = 0;
		foreach (int rate in this.EfficiencyRates ?? new List<int>())
		{
			max = System.Math.Max(max, rate);
		}
		return max;
	}
}
