/// <summary>
/// Shows the building's defenders against how many it takes (PvpManager refreshes it).
/// </summary>
public class DefensiveInteraction : BaseInteraction
{
	public override string GetEntryText()
	{
		int count = this.Data.Defensive != null ? this.Data.Defensive.HeroIds.Count : 0;
		return JB.LocWithParams("interaction_defenders", Hash.Create("count", count.ToString(), "capacity", ((DefensiveComponent)this.Source).DefenderCount.ToString()));
	}
}
