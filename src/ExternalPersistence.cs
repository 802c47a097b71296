using System.Collections.Generic;
using System.IO;

/// <summary>
/// A key/value store outside PlayerPrefs (a file of its own), so values written through
/// PersistenceManager survive the PlayerPrefs being wiped. Disabled when it has no file.
/// </summary>
public class ExternalPersistence
{
	private string m_Path;
	private Dictionary<string, object> m_Values;

	public ExternalPersistence(string path)
	{
		m_Path = path;
	}

	public bool IsEnabled()
	{
		return !string.IsNullOrEmpty(m_Path);
	}

	public string getProperty(string key)
	{
		object value;
		return this.Values().TryGetValue(key, out value) ? value as string : null;
	}

	public void setProperty(string key, string value)
	{
		this.Values()[key] = value;
		File.WriteAllText(m_Path, Json.Serialize(m_Values));
	}

	private Dictionary<string, object> Values()
	{
		if (m_Values == null)
		{
			m_Values = (File.Exists(m_Path) ? Json.Deserialize(File.ReadAllText(m_Path)) as Dictionary<string, object> : null) ?? new Dictionary<string, object>();
		}
		return m_Values;
	}
}
