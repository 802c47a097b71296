/*
 * Moves a projectile toward a target, then fires an impact callback and removes itself. Init must
 * run first. It fills missing Container, Core, ParticleSystem and Trail references from this
 * object, records the start and target positions, and starts a TickTimer whose duration is
 * distance divided by speed. Update moves the Container each frame, in a straight line or along a
 * sine arc, until the timer completes and OnImpact runs. Pause and Resume freeze the timer and the
 * trail. The static current points at this projectile from OnImpact until Destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Projectile : MonoBehaviour 
{
	public const float DEFAULT_VELOCITY = 2500f;

	public static Projectile current;
	public TimeoutHandler OnImpactCallback;
	public TimeoutHandler OnDestroyCallback;
	public GameObject Container;
	public GameObject Core;
	public ParticleSystem ParticleSystem;
	public TrailRenderer Trail;

	private Transform containerTransform;
	private Transform coreTransform;
	private Transform targetTransform;
	private float trailFadeTime;

	private Vector3 zeroVel = Vector3.zero;
	private bool isPaused;
	private bool isReachedDestination;
	private float speed;
	private int dir;
	private float arcHeight;
	private Vector3 lastPos;
	private bool canRotate;

	private Vector3 startPos;
	private Vector3 targetPos;
	private float duration;
	private TickTimer timer;

	public void Init(GameObject target, float speed, Vector3 offset, bool canRotate = true, float arcHeight = 0)
	{
		if (Container == null) {
			Container = gameObject;
		}

		if (Core == null) {
			Core = gameObject;
		}
		
		if (ParticleSystem == null) {
			ParticleSystem = Core.GetComponent<ParticleSystem>();
		}

		if (Trail == null) {
			Trail = Core.GetComponent<TrailRenderer>();
		}
		// The fade time is recorded only once, so a pooled projectile reused later keeps its first
		// fade time even though Destroy set Trail.time to -1.
		if (Trail != null && trailFadeTime <= 0) {
			Trail.autodestruct = false;
			trailFadeTime = Trail.time;
		}

		containerTransform = Container.transform;
		coreTransform = Core.transform;
		targetTransform = target.transform;
		this.speed = speed;
		this.arcHeight = arcHeight;
		lastPos = coreTransform.position;
		dir = (targetTransform.position.x > coreTransform.position.x) ? 1 : -1;

		this.canRotate = canRotate;
		if (Trail != null) {
			StartCoroutine(FixTrail());
		}
		isPaused = false;
		isReachedDestination = false;
		if (canRotate)
		{
			Core.GetComponent<Renderer>().material.mainTextureScale = new Vector2(-1, -1 * dir);
			coreTransform.LookAt(targetTransform);
		}
		
		startPos = containerTransform.position;
		targetPos = targetTransform.position + offset;
		// Flattening z keeps the flight in the start plane, so the distance uses only the x and y
		// change.
		targetPos.z = startPos.z;
		
		float dist = Vector3.Distance(startPos, targetPos);
		// For example, a start at (0,0), a target at (300,400) and speed 2500 give distance 500
		// and a duration of 0.2 seconds.
		duration = dist / speed;
		
		timer = new TickTimer();
		timer.Duration = duration;
		timer.Start(false);
	}
	
	protected IEnumerator FixTrail()
	{
		yield return 0;
		Trail.time = trailFadeTime;
	}
	
	void Update()
	{
		if (isPaused || isReachedDestination || timer == null)
			return;
		
		if (timer.IsComplete) {
			isReachedDestination = true;
			OnImpact();
		}
		else {
			if (arcHeight != 0) {
				// t runs from 0 to 1 across the flight. sin(πt) lifts the path by arcHeight at the
				// midpoint and is zero at both ends.
				float t = (float)timer.TimeElapsed / duration;
				
				Vector3 newPosition = Vector3.Lerp(startPos, targetPos, t);
				newPosition.y += Mathf.Sin(Mathf.PI * t) * arcHeight;
				containerTransform.position = newPosition;
			}
			else {
				// Without an arc the container moves in a straight line at speed. The timer, not
				// arrival, ends the flight.
				containerTransform.position = Vector3.MoveTowards(containerTransform.position, targetPos, speed * Time.deltaTime);
			}
			
			if (canRotate) {
				Vector3 direction = coreTransform.position - lastPos;
				lastPos = coreTransform.position;
				if(direction != zeroVel)
				{
					coreTransform.rotation = Quaternion.LookRotation(direction);
				}
			}
		}
	}
	
	public void OnImpact()
	{
		Projectile.current = this;
		
		if (ParticleSystem != null) {
			ParticleSystem.Stop();
			ParticleSystem.Clear();
		}
		if(OnImpactCallback != null)
		{
			TimeoutHandler callback = OnImpactCallback;
			OnImpactCallback = null;
			callback();
		}

		// With a trail, removal waits trailFadeTime so the trail can fade behind the stopped core.
		if (trailFadeTime > 0) {
			this.SetTimeout(trailFadeTime, Destroy);
		} else {
			Destroy();
		}
	}

	public void Destroy() 
	{
		if (Projectile.current == this) {
			Projectile.current = null;
		}
		if(Trail != null)
		{
			// time < 0 is to encourage the trail to delete
			Trail.time = -1f;
		}
		
		if (gameObject.HasComponent<PrefabTagBehavior>()) {
			gameObject.ReturnToPool();
		} else {
			GameObject.Destroy(gameObject);
		}
		
		if(OnDestroyCallback != null)
		{
			TimeoutHandler callback = OnDestroyCallback;
			OnDestroyCallback = null;
			callback();
		}
	}
	
	public void Pause()
	{
		if (!isPaused)
		{
			isPaused = true;
			timer.Pause();
			if(Trail != null)
			{
				Trail.time = float.MaxValue;
			}
		}
	}
	
	public void Resume()
	{
		if (isPaused)
		{
			isPaused = false;
			timer.Resume();
			if(Trail != null)
			{
				Trail.time = trailFadeTime;
			}
		}
	}
}
