/// <summary>
/// What a hero chiclet's banner shows: the hero's status (questing, injured, ...) or its level, or
/// only the level.
/// </summary>
public enum HeroLabelMode
{
	LevelAndBanner,
	LevelOnly
}
