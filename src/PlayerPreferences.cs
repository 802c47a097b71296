/*
 * Static accessors over PlayerPrefs keys. Sound and music levels are cached in nullable static
 * fields on first read, so later reads skip PlayerPrefs until a setter writes both the cache and
 * the store.
 */
using UnityEngine;


public class PlayerPreferences
{
	public static int SoundLevel
	{
		get
		{
			m_SoundLevel = m_SoundLevel == null ? PlayerPrefs.GetInt("PREFS_SOUND_LEVEL", 1) : m_SoundLevel;
			return (int)m_SoundLevel;
		}
		set
		{
			m_SoundLevel = value;
			PlayerPrefs.SetInt("PREFS_SOUND_LEVEL", value);
		}
	}
	
	public static int MusicLevel
	{
		get
		{
			m_MusicLevel = m_MusicLevel == null ? PlayerPrefs.GetInt("PREFS_MUSIC_LEVEL", 1) : m_MusicLevel;
			return (int)m_MusicLevel;
		}
		set
		{
			m_MusicLevel = value;
			PlayerPrefs.SetInt("PREFS_MUSIC_LEVEL", value);
		}
	}

	public static bool NotifsOn {
		get {
			// A missing key reads as 1, so notifications default to on.
			return PlayerPrefs.GetInt ("PREFS_NOTIFS_ON", 1) >= 1;
		}
		set {
			PlayerPrefs.SetInt ("PREFS_NOTIFS_ON", value ? 1 : 0);
		}
	}

	public static int WarnSampling {
		get {
			return PlayerPrefs.GetInt("WARN_SAMPLING", 0);
		}
		set {
			// Values above 100 are stored as 0, so 150 saves 0.
			PlayerPrefs.SetInt("WARN_SAMPLING", value > 100 ? 0 : value);
		}
	}
  
	public static int? m_SoundLevel = null;
	public static int? m_MusicLevel = null;
}
