/*
 * Init creates one trail prefab for each slot of the particle array it sizes at that moment. Each
 * frame, Update moves trail g to the world position of particle g. Trails and particles share
 * indices.
 */
using System.Collections.Generic;
using UnityEngine;


public class ParticleSystemTrailer : MonoBehaviour
{
	private ParticleSystem particleSystem;
	List<GameObject> trails;
	private ParticleSystem.Particle[] particles;
	float trailFadeTime;

	public void Init(string trailPath)
	{
		particleSystem = GetComponent<ParticleSystem>();
		trails = new List<GameObject>();
		particles = new ParticleSystem.Particle[particleSystem.particleCount];
		int count = particleSystem.GetParticles(particles);
		foreach (ParticleSystem.Particle	focusParticle	in particles){
			GameObject trail = ServiceLocator.ResourceCache.FetchPrefabFromDisk(trailPath);
			trail.transform.position = gameObject.transform.TransformPoint(focusParticle.position);
			trailFadeTime = trail.GetComponent<TrailRenderer>().time;
			trails.Add(trail);
		}
	}
	
	private void OnDestroy()
	{
		foreach(GameObject trail in trails) {
			if (trail != null) {
				// Restores the normal fade time so trails left frozen by Update can fade out.
				trail.GetComponent<TrailRenderer>().time = trailFadeTime;
			}
		}
	}
	
	private void Update()
	{
		if (particleSystem != null) {
			int count = particleSystem.GetParticles(particles);
			for(int g=0; g<count;g++) {
				if (trails[g] != null) {
					trails[g].transform.position = gameObject.transform.TransformPoint(particles[g].position);
					// While playback speed is not 1, the trail time is set to float.MaxValue, so
					// the trail does not fade. At normal speed it uses the prefab's fade time.
					trails[g].GetComponent<TrailRenderer>().time = (particleSystem.playbackSpeed == 1) ? trailFadeTime : float.MaxValue;
				}
			}
		}
	}
}
