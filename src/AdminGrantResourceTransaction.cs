/// <summary>
/// Grants a resource on the server (the developer panel's grants, a trigger's); the caller has
/// granted it locally.
/// </summary>
public class AdminGrantResourceTransaction : BaseTransaction
{
	public AdminGrantResourceTransaction(string resource, int amount)
	{
		this.Args["resource"] = resource;
		this.Args["amount"] = amount;
	}
}
