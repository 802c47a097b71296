/// <summary>
/// A level curve (templates "e_level_account", "e_level_hero"): the total XP each level starts
/// at, in ascending level order. Filled from the data by the base initializer.
/// </summary>
public class LevelCurveComponent : BaseComponent
{
	public LevelCurveData[] CurveData;
}
