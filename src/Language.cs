using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's text by sheet and key, read on first use from Resources/Data/localization.txt:
/// { sheet: { key: text } }, in the current language (English only).
/// </summary>
public static class Language
{
	private static Dictionary<string, Dictionary<string, string>> sheets;

	private static void Load(string json)
	{
		Language.sheets = new Dictionary<string, Dictionary<string, string>>();
		Dictionary<string, object> data = Json.Deserialize(json) as Dictionary<string, object>;
		foreach (KeyValuePair<string, object> sheet in data ?? new Dictionary<string, object>())
		{
			Dictionary<string, string> texts = new Dictionary<string, string>();
			foreach (KeyValuePair<string, object> entry in sheet.Value as Dictionary<string, object>)
			{
				texts[entry.Key] = entry.Value as string;
			}
			Language.sheets[sheet.Key] = texts;
		}
	}

	private static Dictionary<string, Dictionary<string, string>> Sheets
	{
		get
		{
			if (Language.sheets == null)
			{
				TextAsset asset = Resources.Load<TextAsset>("Data/localization");
				Language.Load(asset != null ? asset.text : "{}");
			}
			return Language.sheets;
		}
	}

	public static bool HasKey(string key, string sheet)
	{
		Dictionary<string, string> texts;
		return key != null && Language.Sheets.TryGetValue(sheet, out texts) && texts.ContainsKey(key);
	}

	/// <summary>
	/// The text, or the key itself (logged) when the sheet lacks it.
	/// </summary>
	public static string Get(string key, string sheet)
	{
		if (Language.HasKey(key, sheet))
		{
			return Language.Sheets[sheet][key];
		}
		GameLog.warn("[LOCALIZATION] missing " + sheet + "::" + key);
		return key;
	}
}
