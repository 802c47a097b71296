/*
 * Calls OnUpdate once every FrameFrequency+1 frames, passing the frame count since the last call;
 * it has no pause.
 */
using UnityEngine;

public abstract class BaseAIState : MonoBehaviour {

	public virtual int FrameFrequency { get { return 0; } }
	private int currFrame;
	private int lastFrame;

	public abstract void OnUpdate(int delta);

	void Update() {
		
		currFrame++;
		var delta = currFrame - lastFrame;
		
		if (delta > FrameFrequency) {
			lastFrame = currFrame;
			OnUpdate(delta);
		}
	}
}
