// Stand-in for the Unity engine API: built-in components (camera, renderers, colliders, particles, animator) and attributes.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		/// <summary>
		/// The body is empty, so no state is entered or played, unlike Unity, where Play switches
		/// the animator to the named state.
		/// </summary>
		public void Play(string stateName) { }
	}

	public class Camera : Behaviour
	{
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		// Enabled cameras on active objects, ordered by depth.
		public static Camera[] allCameras => Object.FindObjectsOfType<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToArray();
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
	}

	public class Renderer : Component
	{
		Material mat;
		/// <summary>
		/// The first read makes one plain material named Default-Material and keeps it for this
		/// renderer, unlike Unity, which copies the renderer's shared material on first access and
		/// names the copy with an "(Instance)" suffix.
		/// </summary>
		public Material material { get => mat ??= new Material { name = "Default-Material" }; set => mat = value; }
		// Nothing is drawn: the bounds are an empty box at the object's position.
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		/// <summary>
		/// This is only a stored flag here, unlike Unity, where it destroys the object once the
		/// trail has faded.
		/// </summary>
		public bool autodestruct { get; set; }
	}

	// Play state lives in fields; a system that does not loop stops by itself once its duration has
	// passed in game time. A new system is not playing (no play-on-awake).
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Color32 color { get; set; }
		}

		bool playing;
		float startedAt;
		Particle[] particles = new Particle[0];

		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;
		public float playbackSpeed { get; set; } = 1f;
		public float startSize { get; set; } = 1f;

		float Elapsed => (Time.time - startedAt) * playbackSpeed;
		public bool isPlaying
		{
			get
			{
				if (playing && !loop && Elapsed >= duration) { playing = false; particles = new Particle[0]; }
				return playing;
			}
		}
		public float time
		{
			get => isPlaying ? (loop ? Elapsed % Math.Max(duration, 1e-4f) : Elapsed) : 0f;
			set { startedAt = Time.time - value / Math.Max(playbackSpeed, 1e-4f); }
		}
		public int particleCount => particles.Length;

		public void Play() => Play(true);
		public void Play(bool withChildren)
		{
			// Playing emits nothing in this stub, unlike Unity; the particles change only through
			// SetParticles and Clear, or when a system that does not loop stops.
			if (!isPlaying) { playing = true; startedAt = Time.time; }
			if (withChildren) foreach (var c in Children()) c.Play(false);
		}
		public void Stop() => Stop(true);
		public void Stop(bool withChildren)
		{
			playing = false;
			if (withChildren) foreach (var c in Children()) c.Stop(false);
		}
		public void Clear() => Clear(true);
		public void Clear(bool withChildren)
		{
			particles = new Particle[0];
			if (withChildren) foreach (var c in Children()) c.Clear(false);
		}
		public bool IsAlive() => IsAlive(true);
		public bool IsAlive(bool withChildren) => isPlaying || particles.Length > 0 || (withChildren && Children().Any(c => c.IsAlive(false)));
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

	public abstract class PropertyAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
