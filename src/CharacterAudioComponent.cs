/// <summary>
/// The sounds of a character; Tap plays when the player taps it.
/// </summary>
public class CharacterAudioComponent : BaseComponent
{
	public string Tap;
}
