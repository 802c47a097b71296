/*
 * Serializable record of a combat unit's identity, level and amount, plus integer X and Y
 * positions.
 */
using UnityEngine;

using System;

[Serializable]
public class CombatUnitElement
{
	public string 	ID;
	public string 	Name;
	public int 		Level;
	public int 		Amount;
	public int XPos;
	public int YPos;

	public CombatUnitElement() {}
}
