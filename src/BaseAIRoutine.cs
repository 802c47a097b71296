/*
 * Base controller for a unit's AI: Update counts frames and calls OnUpdate every FrameFrequency+1
 * frames, while SetState forwards each actual state change to OnStateChange so subclasses can
 * toggle their action components.
 */
using UnityEngine;

public abstract class BaseAIRoutine : MonoBehaviour {
	
	public enum AIState {
		Idle = 0,
		FindTarget = 1,
		HasTarget = 2,
		UseAbility = 3
	}
	
	public AIState CurrentState;
	public int currFrame;
	public int lastFrame;
	public bool IsPaused;

	public virtual int FrameFrequency { get { return 0; } }
	
	public virtual void Init() {
		SetState(AIState.Idle);
	}
	
	public virtual void Pause() {
		IsPaused = true;
	}
	
	public virtual void Resume() {
		IsPaused = false;
	}
	
	public virtual void Cleanup() {
		var actions = gameObject.GetComponentsInChildren<BaseAIAction>();
		foreach(BaseAIAction action in actions) {
			Destroy(action);
		}
		Destroy(this);
	}
	
	void Update() {

		currFrame++;
		var delta = currFrame - lastFrame;
		
		// With FrameFrequency 0, delta is 1 and OnUpdate runs every frame; while paused, lastFrame
		// still advances but OnUpdate is skipped.
		if (delta > FrameFrequency) {
			lastFrame = currFrame;
			if (!IsPaused) {
				OnUpdate(delta);
			}
		}
	}

	public void SetState(AIState state) {
		if (CurrentState != state) {
			AIState oldState = CurrentState;
			CurrentState = state;
			OnStateChange(oldState, CurrentState);
		}
	}
	
	public void ClearActions() {
		var actions = gameObject.GetComponentsInChildren<BaseAIAction>();
		foreach(BaseAIAction action in actions) {
			// Stateful actions are paused rather than disabled, so they stay enabled, OnEnable
			// does not run again, and their timers keep counting.
			if (!action.Stateful){
				action.enabled = false;
			} else {
				action.Pause();
			}
		}
	}

	public virtual void OnStateChange(AIState oldState, AIState newState) { }
	
	public virtual void OnUpdate(int delta) { }
}
