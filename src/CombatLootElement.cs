/*
 * Serializable loot entry pairing a name with an amount, which is a double.
 */
using System;

[Serializable]
public class CombatLootElement
{
	public string Name;
	public double Amount;
	
	public CombatLootElement() { }
}
