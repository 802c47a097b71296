using System.Collections.Generic;

/// <summary>
/// The game's analytics (ServiceLocator.Stats): counts events, milestones and purchases by name
/// and logs each; nothing is sent anywhere.
/// </summary>
public class StatsManager
{
	public Dictionary<string, int> Counts = new Dictionary<string, int>();

	private void Record(string name, string detail)
	{
		this.Counts[name] = this.Counts.GetOrDefault(name, 0) + 1;
		GameLog.debug("[STATS] " + name + " " + detail);
	}

	public void Count(string kingdom, string phylum, string c = null, string o = null, string f = null, string g = null, string s = null)
	{
		this.Record(kingdom + "." + phylum, string.Join(".", new string[] { c, o, f, g, s }));
	}

	public void Milestone(string phylum, string c = null, string o = null, string f = null, string g = null)
	{
		this.Record("milestone." + phylum, string.Join(".", new string[] { c, o, f, g }));
	}

	public void Purchase(string resource, string key, int cost, int resourceAmount = 0, string a = null, string b = null, string entityTemplateId = null, string c = null)
	{
		this.Record("purchase." + resource, key + " " + cost + " for " + resourceAmount + " " + entityTemplateId);
	}
}
