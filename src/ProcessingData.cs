using System.Collections.Generic;

/// <summary>
/// Heroes staying in a processing building (an inn), each with the time (seconds) it started.
/// </summary>
public class ProcessingData : BaseComponentPersistentData
{
	public List<int> ProcessingStartTime = new List<int>();
	public List<EntityPersistentData> Residents = new List<EntityPersistentData>();

	public override void LoadPersistentData(Dictionary<string, object> componentData, EntityPersistentData bag)
	{
		base.LoadPersistentData(componentData, bag);
		this.Residents = EntityPersistentData.ListFromServerData(componentData.GetOrDefault("Residents", null));
	}
}
