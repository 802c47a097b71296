using System;

/// <summary>
/// A quest that a collection offers again and again, and its cool down (seconds).
/// </summary>
[Serializable]
public class RepeatQuest
{
	public string Name;
	public int CoolDown;
}
