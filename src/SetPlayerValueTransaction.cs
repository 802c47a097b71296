/// <summary>
/// Keeps a counter or a flag that the device set (a trigger's counter, a message's last showing)
/// at its new value; the caller has set it locally.
/// </summary>
public class SetPlayerValueTransaction : BaseTransaction
{
	public SetPlayerValueTransaction(string name, double value, bool isFlag)
	{
		this.Args["name"] = name;
		this.Args["value"] = value;
		this.Args["isFlag"] = isFlag;
	}
}
