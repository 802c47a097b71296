// Stand-in for the Unity engine API: built-in components (camera, renderers, colliders, particles, audio, animator) and attributes.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public string currentState { get; private set; } = "";
		public float speed { get; set; } = 1f;
		public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
		public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
		public void Play(string stateName, int layer, float normalizedTime) { currentState = stateName ?? ""; }
	}

	public class Camera : Behaviour
	{
		public float depth { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public bool orthographic { get; set; }
		public int cullingMask { get; set; } = -1;
		public float fieldOfView { get; set; } = 60f;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		// Enabled cameras on active objects, ordered by depth.
		public static Camera[] allCameras => Object.FindObjectsOfType<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToArray();
		public static int allCamerasCount => allCameras.Length;
		public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class Renderer : Component
	{
		Material mat;
		public bool enabled { get; set; } = true;
		public Material material { get => mat ??= new Material { name = "Default-Material" }; set => mat = value; }
		public Material sharedMaterial { get => material; set => mat = value; }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public bool isVisible => false;
		// Nothing is drawn: the bounds are an empty box at the object's position.
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public bool autodestruct { get; set; }
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
	}

	// Play state lives in fields; a system that does not loop stops by itself once its duration has
	// passed in game time. A new system is not playing (no play-on-awake).
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public Color32 color { get; set; }
			public float size { get; set; }
			public float rotation { get; set; }
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
		}

		bool playing, paused;
		float startedAt, pausedTime;
		Particle[] particles = new Particle[0];

		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;
		public float playbackSpeed { get; set; } = 1f;
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public Color startColor { get; set; } = Color.white;
		public int maxParticles { get; set; } = 1000;
		public bool playOnAwake { get; set; }

		float Elapsed => (Time.time - startedAt) * playbackSpeed;
		public bool isPlaying
		{
			get
			{
				if (playing && !paused && !loop && Elapsed >= duration) { playing = false; particles = new Particle[0]; }
				return playing && !paused;
			}
		}
		public bool isPaused => paused;
		public bool isStopped => !playing;
		public float time
		{
			get => paused ? pausedTime : isPlaying ? (loop ? Elapsed % Math.Max(duration, 1e-4f) : Elapsed) : 0f;
			set { startedAt = Time.time - value / Math.Max(playbackSpeed, 1e-4f); pausedTime = value; }
		}
		public int particleCount => particles.Length;

		public void Play() => Play(true);
		public void Play(bool withChildren)
		{
			if (paused) { paused = false; time = pausedTime; }
			else if (!isPlaying) { playing = true; startedAt = Time.time; }
			if (withChildren) foreach (var c in Children()) c.Play(false);
		}
		public void Stop() => Stop(true);
		public void Stop(bool withChildren)
		{
			playing = paused = false;
			if (withChildren) foreach (var c in Children()) c.Stop(false);
		}
		public void Pause() { if (isPlaying) { pausedTime = time; paused = true; } }
		public void Clear() => Clear(true);
		public void Clear(bool withChildren)
		{
			particles = new Particle[0];
			if (withChildren) foreach (var c in Children()) c.Clear(false);
		}
		public bool IsAlive() => IsAlive(true);
		public bool IsAlive(bool withChildren) => isPlaying || particles.Length > 0 || (withChildren && Children().Any(c => c.IsAlive(false)));
		public void Emit(int count)
		{
			var add = Enumerable.Range(0, Math.Max(0, Math.Min(count, maxParticles - particles.Length))).Select(_ => new Particle
			{ position = transform.position, color = startColor, size = startSize, lifetime = startLifetime, startLifetime = startLifetime });
			particles = particles.Concat(add).ToArray();
		}
		public int GetParticles(Particle[] buffer)
		{
			int n = Math.Min(buffer.Length, particles.Length);
			Array.Copy(particles, buffer, n);
			return n;
		}
		public void SetParticles(Particle[] buffer, int size)
		{
			particles = new Particle[Math.Max(0, Math.Min(size, buffer.Length))];
			Array.Copy(buffer, particles, particles.Length);
		}
		ParticleSystem[] Children() => gameObject.GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this).ToArray();
	}

	public class AudioSource : Behaviour
	{
		bool playing;
		float startedAt;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool isPlaying
		{
			get
			{
				if (playing && !loop && (clip == null || Time.time - startedAt >= clip.length)) playing = false;
				return playing;
			}
		}
		public void Play() { playing = true; startedAt = Time.time; }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public abstract class PropertyAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class TooltipAttribute : PropertyAttribute
	{
		public readonly string tooltip;
		public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : PropertyAttribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
		public AddComponentMenu(string menuName, int order) { }
	}

	// AddComponent adds the named components first when the object lacks them.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
	}
}
