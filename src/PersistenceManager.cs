/*
 * Wraps Unity PlayerPrefs as a string key-value store. Writes are mirrored to
 * ServiceLocator.ExternalPersistence when it exists and is enabled, and an empty local read falls
 * back to it, copying any hit back into PlayerPrefs. Values reach disk only after saveAll. Delete
 * and has checks use PlayerPrefs alone.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Text;
using JsonFx.Json;

public class PersistenceManager
{
	public PersistenceManager() {
	}
	
	// Use this for initialization
	public void init()
	{
		if(GameConstants.isEditor)
		{

		}
	}

	public void flush()
	{
		// Deletes every PlayerPrefs key and leaves external storage untouched.
		PlayerPrefs.DeleteAll();
	}


	public string getProperty(string key)
	{
		string prop = PlayerPrefs.GetString(key);

		// GetString returns "" for a missing key, so a value deliberately stored as empty also
		// falls back to external storage.
		if(string.IsNullOrEmpty(prop))
		{
			if(ServiceLocator.ExternalPersistence != null && ServiceLocator.ExternalPersistence.IsEnabled())
			{
				prop = ServiceLocator.ExternalPersistence.getProperty(key);	
				if(!string.IsNullOrEmpty(prop))
				{
					PlayerPrefs.SetString(key, prop);
				}
			}
		}

		return prop;
	}

	public void saveAll()
	{
		PlayerPrefs.Save();
	}

	public void setProperty(string key, string value)
	{
		PlayerPrefs.SetString(key, value);

		if(ServiceLocator.ExternalPersistence != null && ServiceLocator.ExternalPersistence.IsEnabled())
		{
			ServiceLocator.ExternalPersistence.setProperty(key, value);
		}
	}

	public void deleteProperty(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}

	public bool hasProperty(string key)
	{
		return PlayerPrefs.HasKey(key);
	}
}
