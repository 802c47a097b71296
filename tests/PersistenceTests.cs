using System.IO;
using UnityEngine;
using Xunit;

public class PersistenceTests
{
	[Fact]
	public void PropertiesComeBackFromTheExternalMirrorAfterPlayerPrefsAreWiped()
	{
		Engine.Reset();
		string path = Path.Combine(Path.GetTempPath(), "external_" + System.Guid.NewGuid().ToString("N") + ".json");
		ServiceLocator.ExternalPersistence = new ExternalPersistence(path);
		PersistenceManager persistence = new PersistenceManager();
		persistence.setProperty("last_motd_message_seen", "1700000000");
		persistence.saveAll();
		persistence.flush();
		Assert.False(persistence.hasProperty("last_motd_message_seen"));

		// A fresh mirror reads the file, as after a restart.
		ServiceLocator.ExternalPersistence = new ExternalPersistence(path);
		Assert.Equal("1700000000", persistence.getProperty("last_motd_message_seen"));
		Assert.True(persistence.hasProperty("last_motd_message_seen"));
		File.Delete(path);
	}

	[Fact]
	public void SettingsAreSavedAndRead()
	{
		Engine.Reset();
		PlayerPreferences.m_SoundLevel = null;
		Assert.Equal(1, PlayerPreferences.SoundLevel);
		PlayerPreferences.SoundLevel = 0;
		PlayerPreferences.NotifsOn = false;
		PlayerPreferences.m_SoundLevel = null;
		Assert.Equal(0, PlayerPreferences.SoundLevel);
		Assert.False(PlayerPreferences.NotifsOn);
	}
}
