// Stand-in for the analytics service behind ServiceLocator.Stats: it sends nothing and keeps, in
// memory, how often each event was recorded.
using System.Collections.Generic;

public class StatsManager
{
	/// <summary>Recorded events by name ("phylum.class", "purchase.resource" or "milestone.phylum.class").</summary>
	public readonly Dictionary<string, int> Counts = new Dictionary<string, int>();

	public void Count(string phylum, string className, string order = null, string family = null, string genus = null, string species = null, string detail = null)
	{
		this.Add(phylum + "." + className);
	}

	public void Milestone(string phylum, string className, string order, string family, string genus)
	{
		this.Add("milestone." + phylum + "." + className);
	}

	public void Purchase(string resource, string currency, int cost, int resourceAmount = 0, string kingdom = null, string phylum = null, string entityTemplateId = null, string detail = null)
	{
		this.Add("purchase." + resource);
	}

	private void Add(string key)
	{
		int count;
		this.Counts.TryGetValue(key, out count);
		this.Counts[key] = count + 1;
	}
}
