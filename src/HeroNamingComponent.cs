using System.Collections.Generic;

/// <summary>
/// Names for new heroes (template of the naming data): first names by sex, and last names.
/// </summary>
public class HeroNamingComponent : BaseComponent
{
	public Dictionary<string, List<string>> FirstNames;
	public List<string> LastNames;

	/// <summary>
	/// A random first name of the sex and a random last name; an unknown sex gets a last name only.
	/// </summary>
	public string GetRandomFullName(string sex)
	{
		List<string> first;
		string name = this.FirstNames != null && sex != null && this.FirstNames.TryGetValue(sex, out first) && first.Count > 0 ? first[Util.Rand(0, first.Count)] : string.Empty;
		string last = this.LastNames != null && this.LastNames.Count > 0 ? this.LastNames[Util.Rand(0, this.LastNames.Count)] : string.Empty;
		return (name + " " + last).Trim();
	}
}
