/// <summary>
/// Sets the guild's message of the day; the caller has set it locally.
/// </summary>
public class EditGuildMOTDTransaction : BaseTransaction
{
	public EditGuildMOTDTransaction(string message)
	{
		this.Args["message"] = message;
	}
}
