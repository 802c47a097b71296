/// <summary>
/// A running quest's saved state (EntityPersistentData.Quest): when it started, in seconds.
/// </summary>
public class QuestData : BaseComponentPersistentData
{
	public int StartTime;
}
