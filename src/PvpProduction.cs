/// <summary>
/// One unit being made in a barracks, and when it is done (seconds).
/// </summary>
public class PvpProduction
{
	public string ItemName;
	public double SortTime;
}
