using UnityEngine;

#pragma warning disable 0067

/// <summary>
/// Base for AI actions; ticks on scaled battle time and fires OnUpdate when more than
/// FrameFrequency sixtieths of a second have gone by.
/// </summary>
public abstract class BaseAIAction : MonoBehaviour {

	protected const float AI_FPS = 60f;

	public float currFrame;
	public float lastFrame;
	public float prevLastFrame;
	public float lastFrameFired;
	public float framePotential;
	private bool isPaused;
	public BaseAIRoutine Routine;
	protected bool m_ROImmediate;
	protected bool m_Stateful;

	public virtual int FrameFrequency { get { return 0; } }
	public virtual bool RunOnceImmediate { get { return m_ROImmediate; } set { m_ROImmediate = value; } }
	public virtual bool Stateful { get { return m_Stateful; } set { m_Stateful = value; } }

	public virtual void Pause() {
		isPaused = true;
	}

	public virtual void Resume() {
		isPaused = false;
	}

	/// <summary>
	/// Steps lastFrame back one firing, so the next delta also covers the interval that was just
	/// consumed.
	/// </summary>
	public virtual void Rewind() {
		lastFrame = prevLastFrame;
	}

	/// <summary>
	/// Forces a tick on the first Update after every enable, whatever the frequency.
	/// </summary>
	public virtual void OnEnable() {
		m_ROImmediate = true;
	}

	public abstract void OnUpdate(float delta);

    void Update()
    {
        //If the game is paused time doesnt progress. Might be an issue in the future when we try to make battle speeds inbetween 0 and 1
        if (ServiceLocator.CombatManager.BattleSpeed == 0)
        {
            return;
        }

        // A paused routine freezes currFrame too, so its actions pick up without a time jump on
        // resume.
        if (Routine != null && Routine.IsPaused)
        {
            return;
        }

        // This nonsense accounts for reduced framerates used by the AI
        // route tests between all AI modules.
        // We default to multiple updates per frame, but caching this remainder
        // value (per module) allows us to distribute the extra ticks over time.


        //This is the logic that makes the battle speed slowed down. If the battle speed is under 1, then the framePotential for the time will build up slower, making it act as if its in slowmotion
        //Any value above 1 will make time built up faster, speeding up time as a result.
        if (ServiceLocator.CombatManager.BattleSpeed < 1)
        {
            // Scaled time is added every frame, so at speed 0.5 currFrame advances half as fast
            // as real time.
            framePotential = 0;
            currFrame += Time.deltaTime * ServiceLocator.CombatManager.BattleSpeed;
        }
        else
        {
            // Speeds of 1 or more add plain deltaTime; any faster speed must come from somewhere
            // else.
            framePotential = 0;
            currFrame += Time.deltaTime; //makes it go faster, battle progresses faster
        }
        

        var delta = currFrame - lastFrame;
		if (delta > FrameFrequency / AI_FPS || RunOnceImmediate) {
			RunOnceImmediate = false;
			// prevLastFrame is saved here so that Rewind can undo this tick.
			prevLastFrame = lastFrame;
			lastFrame = currFrame;
			// While paused, time keeps being consumed, so resuming does not replay the missed
			// interval in one delta.
			if (!isPaused) {
				lastFrameFired = lastFrame;
				OnUpdate(delta);
			}
		}
	}
}
