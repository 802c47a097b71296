/// <summary>
/// Developer tool: clears the cooldowns of repeatable quests.
/// </summary>
public class ClearRepeatQuestCoolDownsTransaction : BaseTransaction
{
}
