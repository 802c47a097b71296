using System;

/// <summary>
/// The total XP at which a level starts.
/// </summary>
[Serializable]
public class LevelCurveData
{
	public int Level;
	public int XP;
}
