/// <summary>
/// Shows how many research topics are under way.
/// </summary>
public class ResearchContainerInteraction : BaseInteraction
{
	public override string GetEntryText()
	{
		int count = this.Data.Research != null ? this.Data.Research.ActiveResearch.Count : 0;
		return count > 0 ? JB.LocWithParams("interaction_research", Hash.Create("count", count.ToString())) : null;
	}
}
