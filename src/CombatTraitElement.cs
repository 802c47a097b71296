/*
 * Serializable record of one trait's name and level, the element type of a hero's Traits list.
 */
using System;

[Serializable]
public class CombatTraitElement
{
	public string Name;
	public int Level;

	public CombatTraitElement() {}
}
