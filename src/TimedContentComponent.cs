using UnityEngine;


/// <summary>
/// Configuration only: holds a start and end time as ints and has no behaviour of its own.
/// </summary>
public class TimedContentComponent : BaseComponent {
	public int  StartTime;					// Start Time
	public int	EndTime;					// End Time
	
	public TimedContentComponent()
	{
	}
}
