using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's sound (ServiceLocator.SoundManager). There is no audio device here: it keeps what
/// would be heard (music, ambience, the low-pass filter, the last clip and the looping ones) and plays nothing.
/// </summary>
public class SoundManager
{
	public const string BUTTON_CLICK = "UI_Button_Click";
	public const string RUSH = "UI_Rush";
	public const string SLIDE_IN = "UI_Slide_In";
	public const string SLIDE_OUT = "UI_Slide_Out";

	public bool LowPass;
	public bool AmbienceEnabled = true;
	public string BackgroundMusic;
	public bool BackgroundMusicLoops;
	public string LastClip;
	public readonly HashSet<string> LoopingClips = new HashSet<string>();

	public void PlayClip(string path)
	{
		PlayClip(path, false, Vector3.zero);
	}

	public void PlayClip(string path, Vector3 position)
	{
		PlayClip(path, false, position);
	}

	public void PlayClip(string path, bool loop, Vector3 position)
	{
		if (string.IsNullOrEmpty(path))
		{
			return;
		}
		LastClip = path;
		if (loop)
		{
			LoopingClips.Add(path);
		}
	}

	public void StopClip(string path)
	{
		LoopingClips.Remove(path);
	}

	public void AddBackgroundMusic(string music, bool loop = false)
	{
		BackgroundMusic = music;
		BackgroundMusicLoops = loop;
	}

	public void RemoveBackgroundMusic()
	{
		BackgroundMusic = null;
	}

	public void EnableAmbience()
	{
		AmbienceEnabled = true;
	}

	public void DisableAmbience()
	{
		AmbienceEnabled = false;
	}

	public void ButtonClick()
	{
		PlayClip(BUTTON_CLICK);
	}

	public void Rush()
	{
		PlayClip(RUSH);
	}

	public void SlideIn()
	{
		PlayClip(SLIDE_IN);
	}

	public void SlideOut()
	{
		PlayClip(SLIDE_OUT);
	}
}
