/// <summary>
/// The level of an entity that levels up, as set in its template.
/// </summary>
public class LevelUpComponent : BaseComponent
{
	public int CurrentLevel;
}
