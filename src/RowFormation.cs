/*
 * Groups one team row's entries and derives an X range for them in tile space. For offense the
 * range is capped at the adjacent row's left edge, and for defense it starts at that row's right
 * edge; it is then clamped to columns 0 to 53. GetBoundaries returns the range stored by the last
 * UpdateBoundaries call.
 */
using System.Collections.Generic;
using UnityEngine;

public class RowFormation : IFormation
{
	public static int WORLD_MIN_X = 0;

	public static int WORLD_MAX_X = 53;

	public RowFormation AdjacentRow;

	public CombatTeam Team;

	public int Row;

	protected List<CombatEntryComponent> Members = new List<CombatEntryComponent>();

	protected Rect Boundary;

	public RowFormation()
	{
	}

	public void AddMember(CombatEntryComponent entry)
	{
		Members.Add(entry);
		entry.Formation = this;
	}

	public void RemoveMember(CombatEntryComponent entry)
	{
		// The entry keeps its Formation reference after removal.
		if (Members.Contains(entry))
		{
			Members.Remove(entry);
		}
	}

	public List<CombatEntryComponent> GetMembers()
	{
		return Members;
	}

	public void UpdateBoundaries()
	{
		int minX = int.MaxValue;
		int minY = int.MaxValue;
		int maxX = int.MinValue;
		int maxY = int.MinValue;
		foreach (CombatEntryComponent member in Members)
		{
			int tilePositionX = 0;
			int tilePositionY = 0;
			member.GetBaseTile(out tilePositionX, out tilePositionY);
			if (tilePositionX < minX)
			{
				minX = tilePositionX;
			}
			if (tilePositionY < minY)
			{
				minY = tilePositionY;
			}
			if (tilePositionX > maxX)
			{
				maxX = tilePositionX;
			}
			if (tilePositionY > maxY)
			{
				maxY = tilePositionY;
			}
		}
		if (AdjacentRow != null)
		{
			Rect boundaries = AdjacentRow.GetBoundaries();
			if (boundaries.xMin < (float)maxX && Team.IsOffense)
			{
				maxX = (int)boundaries.xMin;
			}
			if (boundaries.xMax > (float)minX && !Team.IsOffense)
			{
				minX = (int)boundaries.xMax;
			}
		}
		if (maxX > WORLD_MAX_X)
		{
			maxX = WORLD_MAX_X;
		}
		if (minX < WORLD_MIN_X)
		{
			minX = WORLD_MIN_X;
		}
		// Keeps the range at least two columns wide. Width is 1 + maxX - minX, so members at x 4
		// to 9 give x 4, width 6 and xMax 10.
		if (minX >= maxX)
		{
			minX = maxX - 1;
		}
		Boundary = new Rect(minX, minY, 1 + maxX - minX, maxY - minY);
	}

	public Rect GetBoundaries()
	{
		return Boundary;
	}

	public bool IsOutOfBounds(CombatEntryComponent entry, Rect boundary)
	{
		int tilePositionX = 0;
		int tilePositionY = 0;
		entry.GetBaseTile(out tilePositionX, out tilePositionY);
		// Both ends are inclusive and xMax lies one past the last member column, so in that
		// example tile 10 still counts as inside. Y is ignored.
		if ((float)tilePositionX >= boundary.xMin && (float)tilePositionX <= boundary.xMax)
		{
			return false;
		}
		return true;
	}
}
