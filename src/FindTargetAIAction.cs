/*
 * Runs the whole search within one update and fires exactly one callback: OnTargetFound with the
 * chosen entry and one of the three priority strings, or OnTargetNotFound when nothing qualifies.
 * A live priority target is reported even when no opponent is alive.
 */
using System;
using System.Linq;

/// <summary>
/// Picks whom to fight: a taunting priority target first, else the opponent this entry hates
/// most, else the nearest live opponent.
/// </summary>
public class FindTargetAIAction : BaseAIAction
{
	public const string PRIORITY_TAUNT = "Taunt";
	public const string PRIORITY_HATE = "Hate";
	public const string PRIORITY_NEAREST = "Nearest";

	/// <summary>
	/// Empty delegates as defaults let OnUpdate invoke these with no null check.
	/// </summary>
	public Action<CombatEntryComponent, string> OnTargetFound = delegate { };
	public Action OnTargetNotFound = delegate { };

	public override void OnUpdate(float delta)
	{
		CombatEntryComponent entry = this.GetComponent<CombatEntryComponent>();
		entry.QueueTargetRefresh = false;
		CombatEntryComponent target = entry.PriorityTargets.FirstOrDefault(t => t.IsAlive);
		if (target != null)
		{
			this.OnTargetFound(target, PRIORITY_TAUNT);
			return;
		}
		var alive = entry.OpponentTeam.Entries.Values.Where(e => e.IsAlive).ToList();
		// Only live opponents that have a hate entry are ranked here. Ties keep their order in the
		// team's entries, because OrderByDescending is a stable sort.
		target = alive.Where(e => entry.HateValues.ContainsKey(e.EntityId)).OrderByDescending(e => entry.HateValues[e.EntityId]).FirstOrDefault();
		if (target != null)
		{
			this.OnTargetFound(target, PRIORITY_HATE);
			return;
		}
		target = alive.OrderBy(e => entry.GetTileDistance(e)).FirstOrDefault();
		if (target != null)
		{
			this.OnTargetFound(target, PRIORITY_NEAREST);
		}
		else
		{
			this.OnTargetNotFound();
		}
	}
}
