using System;

/// <summary>
/// How many units a storage template holds (MasterTuningComponent.StorageCapacities).
/// </summary>
[Serializable]
public class StorageCapacityMapping
{
	public string EntityTemplateId;
	public int Capacity;
}
