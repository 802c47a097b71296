/*
 * Drives a defense building that never moves: it only searches for a target and attacks it, with
 * OnUpdate choosing Idle, FindTarget or HasTarget and OnStateChange toggling FindTarget and
 * pausing or resuming AttackTarget.
 */
using UnityEngine;

public class DefenseBuildingAIRoutine : BaseAIRoutine
{
    public CombatEntryComponent Entry;
    public override int FrameFrequency { get { return 0; } }
    protected FindTargetAIAction FindTarget;
    protected AttackTargetAIAction AttackTarget;
    protected Vector2 currentTile = Vector2.zero;

    public override void Init()
    {
        Entry = gameObject.GetComponent<CombatEntryComponent>();
        FindTarget = gameObject.AddComponent<FindTargetAIAction>();
        AttackTarget = gameObject.AddComponent<AttackTargetAIAction>();
        FindTarget.Routine = this;
        AttackTarget.Routine = this;

        FindTarget.OnTargetFound += OnTargetFound;

        AttackTarget.OnAttackEnd += OnAttackEnd;
        AttackTarget.OnAttackOutOfRange += OnAttackOutOfRange;

        FindTarget.enabled = false;

        // AttackTarget is left enabled but paused; entering HasTarget resumes it.
        AttackTarget.Pause();
    }

    public override void OnUpdate(int delta)
    {

        if(!Entry.IsAttacking)
        {
            if (!Entry.IsAlive)
            {
                SetState(AIState.Idle);
            }
            else if (Entry.CurrentTarget == null || !Entry.CurrentTarget.IsAlive)
            {
                SetState(AIState.FindTarget);
            }
            else
            {
                SetState(AIState.HasTarget);
            }
        }
    }

    public override void OnStateChange(AIState oldState, AIState newState)
    {
        // Idle has no case below, so entering it only clears the actions.
        ClearActions();
        switch (newState)
        {
            case AIState.FindTarget:
                FindTarget.enabled = true;
                AttackTarget.Pause();
                break;
            case AIState.HasTarget:
                FindTarget.enabled = false;
                AttackTarget.Resume();
                break;
        }
    }

    /// <summary>
    /// FindTarget is not disabled here; the next OnUpdate enters HasTarget, which disables it.
    /// </summary>
    public void OnTargetFound(CombatEntryComponent entry, string priority)
    {
        Entry.CurrentTarget = entry;
        Entry.CurrentPriority = priority;
    }

    public void OnAttackEnd()
    {
        Entry.CurrentTarget = null;
    }

    /// <summary>
    /// Unlike a hero, a building drops an out-of-range target, so the next OnUpdate searches for
    /// another.
    /// </summary>
    public void OnAttackOutOfRange()
    {
        Entry.CurrentTarget = null;
    }
}
