/// <summary>
/// A reward given to a guild's members (the guild keeps a list; nothing reads one yet).
/// </summary>
public class MemberReward
{
}
