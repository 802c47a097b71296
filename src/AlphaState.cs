/*
 * Serializable holder for two boolean progress flags, with no behaviour of its own.
 */
using System;
using UnityEngine;

[Serializable]
public class AlphaState
{
	public bool hasLoadedFirstDungeon;

	public bool hasSeenMapTween;
}
