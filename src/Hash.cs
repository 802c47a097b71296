using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A key value store that preserves the type of the value. Helps keep the intent of the source code clear
/// by not allowing invalid datatypes to be stored.
/// </summary>
public class Hash
{
	/// <summary>
	/// Builds a string map from alternating key and value arguments, e.g. Create("a","1","b","2")
	/// gives {a:1, b:2}.
	/// </summary>
	public static Dictionary<string,string> Create(params object[] args)
	{
		Dictionary<string,string> hash = new Dictionary<string,string>();
		
		// An odd count returns null instead of a map, so callers must handle null.
		if(args.Length%2 != 0)
		{
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;			
		}
		else
		{			
			for(int i = 0; i < args.Length - 1; i += 2){
				// Every argument is cast to string, so a non-string throws InvalidCastException,
				// and a repeated key keeps the last value.
				hash[(string)args[i]] = (string)args[i + 1];		
			}
			return hash;
		}
	}
}
