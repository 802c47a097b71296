/// <summary>
/// Shows how many heroes live in the building against its capacity.
/// </summary>
public class StorageInteraction : BaseInteraction
{
	public override string GetEntryText()
	{
		StorageComponent storage = (StorageComponent)this.Source;
		int count = this.Data.Storage != null ? this.Data.Storage.Residents.Count : 0;
		return JB.LocWithParams("interaction_storage", Hash.Create("count", count.ToString(), "capacity", storage.Capacity.ToString("N0")));
	}
}
