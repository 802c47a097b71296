using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of one team's combat entries that keeps to a tile area of the battlefield.
/// </summary>
public interface IFormation
{
	List<CombatEntryComponent> GetMembers();

	Rect GetBoundaries();

	bool IsOutOfBounds(CombatEntryComponent entry, Rect boundary);
}
