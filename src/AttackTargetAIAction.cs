using System;

/// <summary>
/// Strikes the current target while it stays within the action's tile range; reports when an
/// attack starts and ends and when the target is out of reach.
/// </summary>
public class AttackTargetAIAction : BaseAIAction
{
	public Action OnAttackStart = delegate { };
	public Action OnAttackEnd = delegate { };
	public Action OnAttackOutOfRange = delegate { };

	public override bool Stateful { get { return true; } }

	public override void OnUpdate(float delta)
	{
		CombatEntryComponent entry = this.GetComponent<CombatEntryComponent>();
		CombatEntryComponent target = entry.CurrentTarget;
		if (entry.IsAttacking || target == null || !target.IsAlive)
		{
			return;
		}
		if (entry.GetTileDistance(target) > entry.AttackRange)
		{
			this.OnAttackOutOfRange();
			return;
		}
		if (entry.Attack(() => this.OnAttackEnd()))
		{
			this.OnAttackStart();
		}
	}
}
