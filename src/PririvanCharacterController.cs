using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays a character's skeleton: the current animation runs for AnimationLength seconds (scaled
/// by AnimationSpeed), then loops or reports OnAnimationComplete. The skeleton is ready one frame
/// after the controller starts, like an asset that loads in the background; SkeletonReady then
/// runs. Colours and slot attachments are kept for the renderer.
/// </summary>
public class PririvanCharacterController : MonoBehaviour
{
	public float AnimationLength = 1f;
	public float AnimationSpeed = 1f;
	public bool Paused;
	public bool loop;
	public string SkinName;
	public string Shader;
	public Color TintColor = Color.white;
	public Color SkinTone = Color.white;
	public Color SilhouetteColor = Color.clear;
	public float Alpha = 1f;
	public Spine.Skeleton Skeleton;
	public Dictionary<string, Vector3> Bones = new Dictionary<string, Vector3>();
	public Dictionary<int, string> SlotAttachments = new Dictionary<int, string>();
	public Dictionary<int, Color> SlotColors = new Dictionary<int, Color>();
	public string enqueuedAnimation;
	public Callback SkeletonReady;
	public Action<string> OnAnimationComplete;
	// Runs for the events keyed in an animation's art; the stand-in skeleton carries none.
	public Action<string, PririvanCharacterController> OnSkeletonAnimationEvent;

	protected string animation = string.Empty;
	protected float animationTime;

	public bool IsLoaded
	{
		get { return this.Skeleton != null; }
	}

	public bool IsMidAnimation
	{
		get { return !string.IsNullOrEmpty(this.animation) && this.animationTime > 0; }
	}

	/// <summary>
	/// Setting a name starts that animation from its beginning.
	/// </summary>
	public string currentAnimation
	{
		get { return this.animation; }
		set
		{
			this.animation = value ?? string.Empty;
			this.animationTime = 0;
		}
	}

	public void ClearAnimation()
	{
		this.currentAnimation = string.Empty;
	}

	/// <summary>
	/// Starts the current animation at a random point, so a crowd does not move in step.
	/// </summary>
	public void ApplyRandomOffset()
	{
		this.animationTime = UnityEngine.Random.Range(0f, this.AnimationLength);
	}

	public Vector3 GetWorldPosition(string slotName)
	{
		Vector3 pos;
		return this.Bones.TryGetValue(slotName, out pos) ? pos : Vector3.zero;
	}

	public void SetShader(string shader)
	{
		this.Shader = shader;
	}

	public void SetSkinTone(Color color)
	{
		this.SkinTone = color;
	}

	public void SetSlotAttachment(int slotIndex, string attachmentName)
	{
		this.SlotAttachments[slotIndex] = attachmentName;
	}

	public void SetSlotColor(int slotIndex, Color color)
	{
		this.SlotColors[slotIndex] = color;
	}

	public void updateCharAlpha(float value)
	{
		this.Alpha = value;
	}

	public virtual void OnPickNextAction()
	{
	}

	public virtual void OnRigClick(string entityId)
	{
	}

	protected virtual void Update()
	{
		if (this.Skeleton == null)
		{
			this.Skeleton = new Spine.Skeleton();
			if (this.SkeletonReady != null)
			{
				this.SkeletonReady();
			}
			return;
		}
		if (this.Paused || string.IsNullOrEmpty(this.animation))
		{
			return;
		}
		this.animationTime += Time.deltaTime * this.AnimationSpeed;
		if (this.animationTime < this.AnimationLength)
		{
			return;
		}
		string finished = this.animation;
		if (this.loop)
		{
			this.animationTime -= this.AnimationLength;
		}
		else
		{
			this.animationTime = 0;
			this.animation = string.Empty;
		}
		if (this.OnAnimationComplete != null)
		{
			this.OnAnimationComplete(finished);
		}
	}
}
