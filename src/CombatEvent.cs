using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A named sequence of combat steps. A step with a targeting pattern runs on every entry it
/// picks (up to MaxTargets, within Width tiles of the target, sorted by a stat); the others run
/// on the given target.
/// </summary>
public class CombatEvent
{
	public List<CombatEventAction> Actions = new List<CombatEventAction>();

	public static CombatEvent Create(List<object> data)
	{
		CombatEvent evt = new CombatEvent();
		foreach (object o in data)
		{
			CombatEventAction action = new CombatEventAction();
			action.Initialize((Dictionary<string, object>)o);
			evt.Actions.Add(action);
		}
		return evt;
	}

	public void RunSequence(CombatActionComponent actionComp, CombatEntryComponent selfEntry, CombatEntryComponent actionEntry, CombatSequenceParams combatParams)
	{
		foreach (CombatEventAction action in this.Actions)
		{
			if (!action.HasTargeting())
			{
				action.RunAction(actionComp, selfEntry, actionEntry, combatParams);
				continue;
			}
			foreach (CombatEntryComponent target in PickTargets(action, selfEntry, actionEntry))
			{
				action.RunAction(actionComp, selfEntry, target, combatParams);
			}
		}
	}

	public static List<CombatEntryComponent> PickTargets(CombatEventAction action, CombatEntryComponent selfEntry, CombatEntryComponent actionEntry)
	{
		CombatTeam team = action.Team == "Opponent" ? selfEntry.OpponentTeam : selfEntry.Team;
		IEnumerable<CombatEntryComponent> targets = team.Entries.Values.Where(e => e.IsAlive);
		if (action.Width > 0)
		{
			CombatEntryComponent origin = action.Origin == "Self" ? selfEntry : actionEntry;
			targets = targets.Where(e => origin.GetTileDistance(e) <= action.Width);
		}
		if (!string.IsNullOrEmpty(action.SortBy))
		{
			targets = action.SortDir == "Descending" ? targets.OrderByDescending(e => e.GetStats().GetOrDefault(action.SortBy, 0)) : targets.OrderBy(e => e.GetStats().GetOrDefault(action.SortBy, 0));
		}
		return targets.Take(action.MaxTargets).ToList();
	}
}
