/// <summary>
/// One application of a status effect: a timer plus the caster, target, trait and action data that
/// drive it. Create fills these fields and then calls Setup, which reads Resolution, Caster and
/// Trait, so they must be set first. Each hook runs a named combat event sequence looked up on the
/// action config.
/// </summary>
public class StatusEffectLog {
	public TickTimer Timer;
	public CombatEntryComponent Caster;
	public CombatEntryComponent Target;
	public TraitComponent Trait;
	public CombatActionComponent ActionConfig;
	public CombatEventAction Resolution;
	
	public virtual void Setup() {
		Timer = new TickTimer();
		// A nonzero fixed Duration wins. Otherwise the duration scales with the caster's trait: a
		// trait of 4 with DurationScale 2.5 gives 10.
		this.Timer.Duration = Resolution.Duration != 0 ? Resolution.Duration : Caster.GetTraitValue(Trait) * Resolution.DurationScale;
		this.Timer.Ticks = Resolution.Ticks;
		Timer.Start(false);
	}
	
	public float Value 
	{
		get {
			// Uses the same rule as the duration: a nonzero fixed Value wins, otherwise trait
			// times Scale, recomputed on every read.
			return Resolution.Value != 0 ? this.Resolution.Value : Caster.GetTraitValue(Trait) * Resolution.Scale;
		}
	}
	
	public void OnBlock() {
		// A block runs with Target as both the self entry and the action entry.
		RunSequence(Resolution.OnBlock, Target, Target);
	}
	
	public void OnDamage(CombatEntryComponent target) {
		RunSequence(Resolution.OnDamage, Target, target);
	}
	
	public void OnTick() {
		RunSequence(Resolution.OnTick, Caster, Target);
		Timer.UpdateNextTick();
	}

	public virtual void OnUpdate() {

	}
	
	public void OnComplete() {
		RunSequence(Resolution.OnComplete, Caster, Target);
	}
	
	public void RunSequence(string seq, CombatEntryComponent selfEntry, CombatEntryComponent actionEntry) {
		var combatEvent = this.ActionConfig.GetCombatEventByName(seq);
		// Sequence names with no matching combat event are ignored.
		if(combatEvent != null) {
			var parameters = new CombatSequenceParams();
			parameters.Sender = this.Target.EntityId;
			parameters.Trait = this.Trait;
			combatEvent.RunSequence(this.ActionConfig, selfEntry, actionEntry, parameters);
		}
	}
	
	public static StatusEffectLog Create(string type, CombatEntryComponent caster, CombatEntryComponent target, TraitComponent trait, CombatActionComponent actionConfig, CombatEventAction res) {
		StatusEffectLog effectLog;
		if(type == "Channel") {
			effectLog = new ChannelStatusEffectLog();
		} else {
			effectLog = new StatusEffectLog();
		}
		effectLog.Caster = caster;
		effectLog.Target = target;
		effectLog.Trait = trait;
		effectLog.ActionConfig = actionConfig;
		effectLog.Resolution = res;
		effectLog.Setup();
		return effectLog;
	}
}

public class ChannelStatusEffectLog: StatusEffectLog {

	public override void OnUpdate() {
		// The energy meter drains as the channel timer runs: with ENERGYMax 100 and the timer 30%
		// complete, the meter is set to 70.
		var meter = MasterTuningComponent.Instance.ENERGYMax - (Timer.PercentComplete*MasterTuningComponent.Instance.ENERGYMax);
		ServiceLocator.CombatManager.round.SetMeter(this.Target.EntityId,(int)meter);
	}
}
