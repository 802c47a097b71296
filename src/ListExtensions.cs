/*
 * Random pick, overlap test and in-place shuffle for lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public static class ListExtensions
{
	//========================================================================
	public static T RandomElement<T>( this List<T> List )
	{
		// The int overload of Range excludes its upper bound, so the index lies in 0..Count-1 and
		// the list must not be empty.
		int element = UnityEngine.Random.Range(0,List.Count);
		T returnElement = List[element];
		return returnElement;
	}
    //========================================================================
	public static bool Intersect( this List<string> List, List<string> that )
	{
		bool intersect = false;
		for( int i = 0; i < List.Count; ++i )
		{
			for( int j = 0; j < that.Count; ++j )
			{
				if( List[i] == that[j] )
				{
					intersect = true;
					break;
				}
			}
		}
		return intersect;
	}
	public static void Shuffle<T>(this System.Collections.Generic.List<T> list)  
	{
		int n = list.Count;
		System.Random rnd = new System.Random();  
		while (n > 1) {
			// Next(0, n) already lies in 0..n-1. With n = 3, a slot from 0 to 2 swaps into index
			// 2, then one from 0 to 1 swaps into index 1.
			int k = (rnd.Next(0, n) % n);
			n--;
			T value = list[k];
			list[k] = list[n];
			list[n] = value;  
		}
	}

}
