/// <summary>
/// How a purchase ended, as the shop hands it to its caller.
/// </summary>
public interface IPurchaseResult
{
	bool Successful { get; set; }
	bool Cancelled { get; set; }
}
