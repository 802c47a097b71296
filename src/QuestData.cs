using System.Collections.Generic;

/// <summary>
/// A running quest's saved state (EntityPersistentData.Quest): when it started, in seconds, and
/// the entity ids of the heroes on it.
/// </summary>
public class QuestData : BaseComponentPersistentData
{
	public int StartTime;
	public List<string> Heroes = new List<string>();
}
