/*
 * Fades the alpha of every particle in this object's ParticleSystem and those of all its
 * descendants, driving an iTween value from 0 to 1 or from 1 to 0 over the given time. iTween
 * calls UpdateParticleSystemAlpha by name with each intermediate value and
 * OnParticleSystemFadeComplete by name at the end, which fires OnCompleteCallback once.
 */
using System.Linq;
using UnityEngine;


public class ParticleSystemFader : MonoBehaviour
{
	public TimeoutHandler OnCompleteCallback;
	
	public void FadeIn(float time)
	{
		iTween.ValueTo(gameObject, iTween.Hash(
				"from", 0.0f, 
				"to", 1.0f,
				"time", time, 
				"onupdate", "UpdateParticleSystemAlpha",
				"oncomplete", "OnParticleSystemFadeComplete"
		));
	}
	
	public void FadeOut(float time)
	{
		iTween.ValueTo(gameObject, iTween.Hash(
				"from", 1.0f, 
				"to", 0.0f,
				"time", time, 
				"onupdate", "UpdateParticleSystemAlpha",
				"oncomplete", "OnParticleSystemFadeComplete"
		));
	}

	public void OnParticleSystemFadeComplete()
	{
		if (OnCompleteCallback != null)
		{
			TimeoutHandler callback = OnCompleteCallback;
			OnCompleteCallback = null;
			callback();
		}
	}

    public void UpdateParticleSystemAlpha(float value)
    {
        SetParticleSystemAlpha(gameObject, value);
    }

	public void SetParticleSystemAlpha(GameObject go, float value)
	{
		ParticleSystem particleSystem = go.GetComponent<ParticleSystem>();
		if (particleSystem != null) {
			// Only particles alive at this instant are changed; ones emitted later keep their own
			// alpha until the next update.
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particleSystem.particleCount];
			int count = particleSystem.GetParticles(particles);

			for (int i = 0; i < count; i++) {
				Color color = particles[i].color;
				color.a = value;
				particles[i].color = color;
			}

			particleSystem.SetParticles(particles, count);
		}
		foreach (Transform t in go.transform) {
			SetParticleSystemAlpha(t.gameObject, value);
		}
	}
}
