using UnityEngine;

/// <summary>
/// Plays the game's sound effects. There is no audio device here, so nothing is heard.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public void PlayClip(string actionKey)
	{
	}
}
