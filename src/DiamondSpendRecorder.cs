/// <summary>
/// Records a premium purchase: what was bought with which currency, the cost and the amount.
/// </summary>
public delegate void DiamondSpendRecorder(string resource, string currency, int cost, int amount);
