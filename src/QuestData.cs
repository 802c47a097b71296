using System.Collections.Generic;

/// <summary>
/// A running quest's saved state (EntityPersistentData.Quest): when it started, in seconds,
/// the entity ids of the heroes on it, and the progress counted for each of its tasks.
/// </summary>
public class QuestData : BaseComponentPersistentData
{
	public int StartTime;
	public List<string> Heroes = new List<string>();
	public List<double> Progress = new List<double>();
}
