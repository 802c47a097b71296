using System;

/// <summary>
/// How many repeat quests a player of a level may have (MasterTuningComponent).
/// </summary>
[Serializable]
public class MaxRepeatQuestsPerLevelElement
{
	public int Level;
	public int MaxRepeatQuests;
}
