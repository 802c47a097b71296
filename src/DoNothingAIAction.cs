/*
 * Fires after more than half a second of scaled time (30 / 60) and does nothing.
 */
using UnityEngine;

public class DoNothingAIAction : BaseAIAction {
	public override int FrameFrequency { get { return 30; } }
	public override void OnUpdate(float delta) { }
}
