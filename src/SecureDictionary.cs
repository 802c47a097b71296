using System.Collections.Generic;

/// <summary>
/// Ints kept masked in memory (against memory editors), the mask made from the owner's id and
/// the key.
/// </summary>
public class SecureDictionary
{
	private string owner;
	private Dictionary<string, int> values = new Dictionary<string, int>();

	public SecureDictionary(string entityId)
	{
		this.owner = entityId ?? string.Empty;
	}

	private int Mask(string key)
	{
		int mask = 17;
		foreach (char c in this.owner + "#" + key)
		{
			mask = mask * 31 + c;
		}
		return mask;
	}

	/// <summary>
	/// 0 for a key never set.
	/// </summary>
	public int getIntVal(string key)
	{
		int masked;
		return this.values.TryGetValue(key, out masked) ? masked ^ this.Mask(key) : 0;
	}

	public void setIntVal(string key, int val)
	{
		this.values[key] = val ^ this.Mask(key);
	}
}
