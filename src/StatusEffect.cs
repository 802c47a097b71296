/*
 * Tracks all active logs of one status effect type on a combat entry and applies their side
 * effects. AddLog applies a log's effect according to its resolution key and RemoveLog undoes it.
 * Each added log must leave through RemoveLog so that buffs, paused AI and taunt targets are
 * restored; both Update and Destroy remove logs that way.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class StatusEffect {
	public List<StatusEffectLog> Logs;
	public string Type;
	public CombatEntryComponent Entry;

	public StatusEffect (string type, CombatEntryComponent entry)
	{
		this.Type = type;
		this.Entry = entry;
		Logs = new List<StatusEffectLog>();

	
	}

	public bool IsActive {
		get {
			return Logs.Count > 0;
		}
	}

	public void Destroy () {
		// Keeps removing the first log because RemoveLog changes the list; a foreach would throw
		// on the modification.
		while(Logs.Count > 0) {
			RemoveLog(Logs[0]);
		}
	}

	public void Update () {
		// Iterates backwards because RemoveLog can drop the current log; a forward loop would skip
		// the element after it.
		for(int i = Logs.Count - 1; i >= 0; i--) {
			var log = Logs[i];
			log.OnUpdate();
			if(log.Timer.IsTick) {
				log.OnTick();
			}
			if(log.Timer.IsComplete) {
				RemoveLog(log);
			}
		}
	}

	public void AddLog(StatusEffectLog log) {
		Logs.Add(log);
		
		string resolution = log.Resolution.Key;
		if(resolution == "Stun" || resolution == "Sleep") {
			Entry.PauseAI();
			Entry.EndCurrentCombatAction();
			
			
		} else if (resolution == "Silence") {
			// Silence ends the current action only if it is interruptible and its attribute is
			// Magic.
			if(Entry.CanBeInterrupted && Entry.CurrentCombatAction != null && Entry.CurrentCombatAction.CombatAttribute == "Magic") {
				Entry.EndCurrentCombatAction();
			}
		} else if(resolution == "FlatBuff") {
			// Buff logs add Value when added and subtract Value when removed. Value is recomputed
			// from the caster's trait on each read, so the two amounts match only while that trait
			// value stays the same.
			Entry.FlatStatsBuffs[log.Resolution.TargetAttribute] += log.Value;
			Entry.RefreshStats();
		} else if(resolution == "PercentBuff") {
			Entry.PercentStatsBuffs[log.Resolution.TargetAttribute] += log.Value;
			Entry.RefreshStats();
		} else if (resolution == "OverrideBuff") {
			// Override buffs assign rather than add, so a later override on the same attribute
			// replaces an earlier one, and removing either log clears the attribute.
			Entry.OverrideStatBuffs[log.Resolution.TargetAttribute] = log.Value;
			Entry.RefreshStats();
		} else if(resolution == "Channel") {
			// For Channel, a queued death is handled immediately instead of starting the channel
			// effect.
			if (Entry.QueueDeath){
				Entry.OnDeath();
			} else if (ServiceLocator.CombatManager.CombatHUD.ActiveAbilities.ContainsKey (Entry.EntityId)) {
				ServiceLocator.CombatManager.CombatHUD.ActiveAbilities[Entry.EntityId].PlayChannelEffect();
			}
		} else if (resolution == "Taunt") {
			// Taunt adds this entry once to each opponent's priority targets and flags each
			// changed opponent to refresh its target.
			foreach(var entry in Entry.OpponentTeam.Entries.Values) {
				if(!entry.PriorityTargets.Contains(Entry)) {
					entry.PriorityTargets.Add(Entry);
					entry.QueueTargetRefresh = true;
				}
			}
				
		}
		
	}

	public void RemoveLog(StatusEffectLog log) {
		Logs.Remove(log);

		string resolution = log.Resolution.Key;
		if(resolution == "Stun" || resolution == "Sleep") {
			Entry.ResumeAI();
		} else if(resolution == "FlatBuff") {
			Entry.FlatStatsBuffs[log.Resolution.TargetAttribute] -= log.Value;
			Entry.RefreshStats();
		} else if(resolution == "PercentBuff") {
			Entry.PercentStatsBuffs[log.Resolution.TargetAttribute] -= log.Value;
			Entry.RefreshStats();
		} else if(resolution == "OverrideBuff") {
			Entry.OverrideStatBuffs.Remove(log.Resolution.TargetAttribute);
			Entry.RefreshStats();
		} else if(resolution == "Channel") {
			if (ServiceLocator.CombatManager.CombatHUD.ActiveAbilities.ContainsKey (Entry.EntityId)) {
				ServiceLocator.CombatManager.CombatHUD.ActiveAbilities [Entry.EntityId].StopChannelEffect ();
			}
		} else if(resolution == "Taunt") {
			foreach(var entry in Entry.OpponentTeam.Entries.Values) {
				if(entry.PriorityTargets.Contains(Entry)) {
					entry.PriorityTargets.Remove(Entry);
					entry.QueueTargetRefresh = true;
				}
			}
		}

		// OnComplete runs after the effect is undone, including when Destroy removes a log early.
		log.OnComplete();
	}
	
	public void OnDamage(CombatActionComponent actionComp, CombatEventAction action, CombatEntryComponent target) {

		//PROC ON HIT AND NOT ON ABILITIES
		if (!actionComp.IsAbility) {
			// Only logs whose target attribute matches the action's target attribute react to the
			// hit.
			foreach(var log in Logs) {
				if(log.Resolution.TargetAttribute == action.TargetAttribute) {
					log.OnDamage(target);
				}
			}
		}
	}
	
	public void OnBlock() {
		foreach(var log in Logs) {
			log.OnBlock();
		}
	}
	
	public static string GetTypeFromAction(CombatEventAction resolveAction) {
		string type = resolveAction.Key;
		// Buff actions are grouped by the attribute they change, so a FlatBuff and a PercentBuff
		// on the same attribute share one type. Other actions use their key as the type.
		if(resolveAction.Key == "FlatBuff" || resolveAction.Key == "PercentBuff" || resolveAction.Key == "OverrideBuff") {
			type = resolveAction.TargetAttribute;
		}
		return type;
	}
}
