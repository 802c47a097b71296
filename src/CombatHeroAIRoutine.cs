/*
 * Drives a hero in combat: Init adds and wires four action components, OnUpdate picks a state from
 * the entry's health, ability and target, and OnStateChange clears then enables the actions that
 * state needs. Events from the actions hand control back here, toggling movement and attack as
 * targets are found, reached or lost. OnUpdate also refreshes the run or idle animation, the
 * health bar and the z depth.
 */
using UnityEngine;

public class CombatHeroAIRoutine : BaseAIRoutine {

	public CombatEntryComponent Entry;
	public RigComponent Rig;
	public GameObject Target;
	public override int FrameFrequency { get { return 0; } }
	protected FindTargetAIAction FindTarget;
	protected MoveForwardAIAction MoveForward;
	protected MoveToTargetAIAction MoveToTarget;
	protected AttackTargetAIAction AttackTarget;
	protected Vector3 faceRight = new Vector3(0.75f, 0.75f, 1f);
	protected Vector3 faceLeft = new Vector3(-0.75f, 0.75f, 1f);
	protected Vector3 lastPos = Vector3.zero;
	protected string movementAnim = "FrontRun";
	protected Vector2 currentTile = Vector2.zero;

	public override void Init() {
		Entry = gameObject.GetComponent<CombatEntryComponent>();
		Rig = gameObject.GetComponent<RigComponent>();
		lastPos = gameObject.transform.position;
		FindTarget = gameObject.AddComponent<FindTargetAIAction>();
		MoveForward = gameObject.AddComponent<MoveForwardAIAction>();
		MoveToTarget = gameObject.AddComponent<MoveToTargetAIAction>();
		AttackTarget = gameObject.AddComponent<AttackTargetAIAction>();
		FindTarget.Routine = this;
		MoveForward.Routine = this;
		MoveToTarget.Routine = this;
		AttackTarget.Routine = this;
		
		FindTarget.OnTargetFound += OnTargetFound;
		FindTarget.OnTargetNotFound += OnTargetNotFound;

		MoveToTarget.OnAttackInRange += OnAttackInRange;

		AttackTarget.OnAttackStart += OnAttackStart;
		AttackTarget.OnAttackEnd += OnAttackEnd;
		AttackTarget.OnAttackOutOfRange += OnAttackOutOfRange;
		
		FindTarget.enabled = false;
		MoveForward.enabled = false;
		MoveToTarget.enabled = false;
		AttackTarget.enabled = true;

		// AttackTarget stays enabled but paused until OnAttackInRange resumes it.
		AttackTarget.Pause();
	}

	public override void OnUpdate(int delta) {
	
		// States aren't reevaluated mid-attack; otherwise the checks run in priority order, so a
		// dead entry or inactive combat wins over ability use.
		if (!Entry.IsAttacking) {
			if (!Entry.IsAlive || !ServiceLocator.CombatManager.isActive) {
				SetState(AIState.Idle);
			} else if (Entry.IsAbilityReady && !Entry.Team.IsOffense && Entry.WillAbilityHit()) {
				SetState(AIState.UseAbility);
			} else if (Entry.CurrentTarget == null || !Entry.CurrentTarget.IsAlive) {
				SetState(AIState.FindTarget);
				// SetState does nothing when already in FindTarget, and OnTargetFound disables the
				// action, so it is re-enabled here directly.
				if (!FindTarget.enabled) {
					FindTarget.enabled = true;
				}
			} else {
				SetState(AIState.HasTarget);
			}
		}

		UpdateAnimation();
		Entry.UpdateHealthBar();

		// lazy depth enforcement to annimations. this needs to be integrated in a better way 
		// once combat animation performance improvements are made.
		var depthBalance = gameObject.transform.position;
		// Expands to z = x/1000 + y/10 - 1010, so y dominates; e.g. x 200, y 50 gives 0.2 + 5 -
		// 1010 = -1004.8.
		var compDepth = (10000 - depthBalance.x) / -1000f + (10000 - depthBalance.y) / (-10f);
		depthBalance.z = compDepth;
		gameObject.transform.position = depthBalance;
	}
	
	public override void OnStateChange(AIState oldState, AIState newState) {
		// ClearActions runs first, so Idle leaves every non-stateful action disabled; UseAbility
		// fires only on entry since repeat SetState calls are ignored.
		ClearActions();
		switch (newState) {
		case AIState.FindTarget:
			FindTarget.enabled = true;
			MoveForward.enabled = true;
			break;
		case AIState.HasTarget:
			MoveToTarget.enabled = true;
			MoveForward.enabled = false;
			FindTarget.enabled = false;
			break;
		case AIState.UseAbility:
			Entry.FireAbility();
			break;
		}
	}
	
	/// <summary>
	/// The state is not changed here; the next OnUpdate sees the live target and moves to
	/// HasTarget.
	/// </summary>
	public void OnTargetFound(CombatEntryComponent entry, string priority) {
		Entry.CurrentTarget = entry;
		Entry.CurrentPriority = priority;
		Target = entry.gameObject;
		FindTarget.enabled = false;
		int tileDist = Entry.GetTileDistance(Entry.CurrentTarget);
		Entry.InitialTargetTileDist = tileDist;
	}

	public void OnTargetNotFound() {
		MoveForward.enabled = true;
		FindTarget.enabled = true;
	}

	public void OnAttackStart() {
		MoveToTarget.enabled = false;
		MoveForward.enabled = false;
	}

	public void OnAttackEnd() {
		// Clearing the target makes the next OnUpdate choose FindTarget.
		Entry.CurrentTarget = null;
	}

	public void OnAttackOutOfRange() {
		MoveToTarget.enabled = true;
		AttackTarget.Pause();
	}

	public void OnAttackInRange() {
		AttackTarget.Resume();
		MoveToTarget.enabled = false;
	}
	
	public void UpdateAnimation() {
		
		if (Entry.IsAlive) {
			bool isMap = true;
		    IFormation formation = Entry.Formation;
		    if (formation != null)
		    {
		        isMap = !formation.IsOutOfBounds(Entry, formation.GetBoundaries());
		    }

		    if ( !Entry.IsAttacking ) {
				var pos = Vector3.Distance( lastPos, gameObject.transform.position );
				// Without a formation isMap stays true; running needs both a position change since
				// the last call and an enabled movement action.
				if ( isMap && pos > 0 && ( MoveToTarget.enabled || MoveForward.enabled ) ) {
					// moving
					bool wasMoving = false;
					// wasMoving is true when the run animation isn't already playing, so the
					// random offset applies only when running starts.
					if ( Rig.CurrentAnimation != Rig.GetSpineAnimationName( movementAnim ) ) {
						wasMoving = true;
					}

					Rig.PlayAnimation( movementAnim, true, true, false, false );
					if ( wasMoving ) {
						Rig.SkeletonController.ApplyRandomOffset();
					}
				} else {
					// idle
					Rig.PlayAnimation( "PvpIdle", true, true, false, false );
				}
			}

			// Updated even while attacking, so the distance always covers one OnUpdate interval.
			lastPos = gameObject.transform.position;
		}
	}
}
