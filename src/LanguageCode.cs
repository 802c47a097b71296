/// <summary>
/// The languages the game's text can be shown in.
/// </summary>
public enum LanguageCode
{
	EN
}
