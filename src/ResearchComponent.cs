/// <summary>
/// A research topic and how long (seconds) researching it takes.
/// </summary>
public class ResearchComponent : BaseComponent
{
	public int DurationSeconds;
}
