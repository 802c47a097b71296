// Stand-in for the analytics service behind ServiceLocator.Stats: it records and sends nothing.
public class StatsManager
{
	public void Count(string phylum, string className, string order = null, string family = null, string genus = null, string species = null, string detail = null)
	{
	}

	public void Milestone(string phylum, string className, string order, string family, string genus)
	{
	}

	public void Purchase(string resource, string currency, int cost, int resourceAmount = 0, string kingdom = null, string phylum = null, string entityTemplateId = null, string detail = null)
	{
	}
}
