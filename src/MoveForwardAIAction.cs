/*
 * Movement action that, after a short random delay, advances its entry toward the current target
 * or straight ahead, stopping while the entry is outside its formation's bounds.
 */
using System.Collections.Generic;

using UnityEngine;

public class MoveForwardAIAction : MoveToTargetAIAction
{
    protected List<CombatEntryComponent> opponents;
    protected List<CombatEntryComponent> candidates;
    protected CombatEntryComponent moveTarget;
    protected int frameCounter;
    protected int startFrame;

    public override void Awake()
    {
        base.Awake();
        // Copies the opponent entries present at Awake into a new list.
        opponents = new List<CombatEntryComponent>(Entry.OpponentTeam.Entries.Values);
        candidates = new List<CombatEntryComponent>();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        frameCounter = 0;
        // Integer Range excludes the max, so the start delay is 0 to 9 OnUpdate calls.
        startFrame = UnityEngine.Random.Range(0, 10);

        Entry.CurrentAcceleration = UnityEngine.Random.Range(30f, 40f);
    }

    public override void OnUpdate(float delta)
    {
        if (!Entry.IsAttacking)
        {
            if (frameCounter < startFrame)
            {
                frameCounter++;
                return;
            }

            var map = Entry.Formation;
            if (map != null && map.IsOutOfBounds(Entry, map.GetBoundaries()))
            {
                IsOutOfBounds = true;
                return;
            }

            IsOutOfBounds = false;

            // A dead or missing target falls back to MoveForwards.
            moveTarget = Entry.CurrentTarget;
            if (moveTarget != null && moveTarget.IsAlive)
            {
                MoveTowards(moveTarget, delta);
            }
            else
            {
                MoveForwards(delta);
            }
        }
    }


}
