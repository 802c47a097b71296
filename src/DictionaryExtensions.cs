/*
 * Typed lookups on string-keyed object dictionaries that fall back to a caller's default when a
 * key is missing, plus generic first-key and fallback helpers. Each one checks ContainsKey before
 * using the indexer, so a missing key never throws. A present value is converted or cast instead,
 * so it need not match the default.
 */
using System;
using System.Collections.Generic;
//------------------------------------------------------------------------------
// Name   : DictionaryExtensions
//------------------------------------------------------------------------------
public static class DictionaryExtensions
{
	/// <summary>
	/// Returns null when the key is absent or its value is not a Dictionary&lt;string, object&gt;,
	/// so callers must check the result before chaining.
	/// </summary>
	public static Dictionary<string, object> GetSubtree( this Dictionary<string, object> dictionary, string subtree )
	{
		if( dictionary.ContainsKey( subtree ) )
			return dictionary[ subtree ] as Dictionary<string, object>;

		return null;
	}

	public static T FirstKey<T,K>( this Dictionary<T,K> dictionary )
	{
		// Dictionary promises no enumeration order, so this is whichever key enumerates first, not
		// necessarily the first one added.
		var enumerator = dictionary.Keys.GetEnumerator();
		enumerator.MoveNext();
		return enumerator.Current;
	}
	//===========================================================================
	public static double SafeGetDouble(this Dictionary<string, object> dictionary, string name, double defaultVal = 0) {
		if(dictionary.ContainsKey(name))
			return Convert.ToDouble(dictionary[name]);
		return defaultVal;		
	}
	//===========================================================================
	public static long SafeGetLong(this Dictionary<string, object> dictionary, string name, long defaultVal) {
		if(dictionary.ContainsKey(name))
			return Convert.ToInt64(dictionary[name]);
		return defaultVal;		
	}
	//===========================================================================
	public static int SafeGetInt(this Dictionary<string, object> dictionary, string name, int defaultVal = 0) {
		if(dictionary.ContainsKey(name))
			return Convert.ToInt32(dictionary[name]);
		return defaultVal;		
	}
	//===========================================================================
	public static bool SafeGetBool(this Dictionary<string, object> dictionary, string name, bool defaultVal = false) {
		if(dictionary.ContainsKey(name))
			return Convert.ToBoolean(dictionary[name]);
		return defaultVal;		
	}	
	//===========================================================================
	public static string SafeGetString(this Dictionary<string, object> dictionary, string name, string defaultVal = null) {
		if(dictionary.ContainsKey(name))
			return dictionary[name] as string;
		return defaultVal;		
	}			
	public static K GetOrDefault<T,K>(this Dictionary<T,K> dictionary, T key, K defaultReturn) {
		if (dictionary.ContainsKey(key))
			return dictionary[key];

		return defaultReturn;
	}

}
