// a simple script to drive particle systems with NGUI controls
using UnityEngine;
/// <summary>
/// Keeps a particle system drawn just in front of or behind an NGUI widget by setting its child
/// renderers' render queue to the widget draw call's queue plus or minus DepthOffset. Play restarts
/// the system and refreshes the renderer cache. With AutoStop on, a finished non-looping system is
/// stopped and its object deactivated.
/// </summary>
public class UIParticleSystem: MonoBehaviour {
	public UIWidget m_target;
	public enum RenderType { FRONT, BACK }
	public RenderType m_type;
	[System.NonSerialized]
	public bool AutoStop = true;
	[System.NonSerialized]
	public int DepthOffset = 1;

	private Renderer[] _renderers;
	private int _lastQueue;

	public void Play() {
		gameObject.SetActive(true);
		GetComponent<ParticleSystem>().Stop(true);
		GetComponent<ParticleSystem>().Play(true);
		_renderers = GetComponentsInChildren<Renderer>();
		// Applies the queue at once instead of waiting for the next physics step.
		FixedUpdate();
	}

	void FixedUpdate() {
		if (!gameObject || !gameObject.activeSelf || m_target == null || m_target.drawCall == null)
			return;

		int queue = m_target.drawCall.renderQueue;
		queue += m_type == RenderType.FRONT ? DepthOffset : -DepthOffset;
		// Materials are touched only when the queue changes; for example, a draw-call queue of
		// 3000 with FRONT and offset 1 gives 3001.
		if (_lastQueue != queue) {
			_lastQueue = queue;

			if (_renderers == null)
				_renderers = GetComponentsInChildren<Renderer>();

			if (_renderers != null) {
				foreach (var r in _renderers) {
					r.material.renderQueue = _lastQueue;
				}
			}
		}

		//stop ps
		if (AutoStop && GetComponent<ParticleSystem>() != null && !GetComponent<ParticleSystem>().IsAlive() && !GetComponent<ParticleSystem>().loop) {
			GetComponent<ParticleSystem>().Stop(true);
			gameObject.SetActive(false);
		}
	}
}
