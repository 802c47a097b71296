/// <summary>
/// Shows how many heroes stay in the building as guests.
/// </summary>
public class ProcessingInteraction : BaseInteraction
{
	public override string GetEntryText()
	{
		int count = this.Data.Processing != null ? this.Data.Processing.Residents.Count : 0;
		return count > 0 ? JB.LocWithParams("interaction_guests", Hash.Create("count", count.ToString())) : null;
	}
}
