/*
 * Polls the ParticleSystem on this object each frame and, once IsAlive reports no live particles,
 * removes it: destroys a parent carrying JuiceboxCharacterControllerChild, pools or destroys the
 * particle object, then fires the callback once.
 */
using UnityEngine;


public class ParticleSystemAutoDestruct : MonoBehaviour 
{
	private ParticleSystem generator;
	public TimeoutHandler OnCompleteCallback;
	
	private void Start()
	{
		generator = GetComponent<ParticleSystem>();
	}
	
	private void Update()
	{
		if (generator != null && !generator.IsAlive())
		{
			Destroy();
		}
	}
	
	public void Destroy() 
	{
		// Destroy(this) is deferred to the end of the frame, so the remaining steps still run.
		Destroy(this);
		if (generator.transform.parent != null && generator.transform.parent.gameObject.GetComponent<JuiceboxCharacterControllerChild>() != null) {
			Destroy(generator.transform.parent.gameObject);
		}
		if (generator.gameObject.HasComponent<PrefabTagBehavior>()) {
			generator.gameObject.ReturnToPool();
		} else {
			Destroy(generator.gameObject);
		}
		if (OnCompleteCallback != null)
		{
			TimeoutHandler callback = OnCompleteCallback;
			OnCompleteCallback = null;
			callback();
		}
	}
}
