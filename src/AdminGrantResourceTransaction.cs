/// <summary>
/// Developer tool: grants a resource on the server; the caller has granted it locally.
/// </summary>
public class AdminGrantResourceTransaction : BaseTransaction
{
	public AdminGrantResourceTransaction(string resource, int amount)
	{
		this.Args["resource"] = resource;
		this.Args["amount"] = amount;
	}
}
