/*
 * Plays a three-part particle animation for opening an item: a start segment, a loop that runs
 * until the caller allows completion, and a closing segment. StartAnim stores optional callbacks
 * on the target, and Init loads each prefab in AnimationPrefabNames under this object. Once all
 * have loaded, OnUpdate requires exactly three and sets UIState, whose setter drives each segment.
 * OnUpdate advances the state when a segment stops or its step time passes, and the ended state
 * resets everything and calls the completion callback. Calling CompleteAnim is the only way out of
 * the looping segment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valteren.UI.View
{
	public class OpenItemAnimationSequence : MonoBehaviour
	{
		public UISprite Background;
		public const string OPEN_ANIM_STARTING = "OPEN_ANIM_STARTING";
		public const string OPEN_ANIM_LOOPING = "OPEN_ANIM_LOOPING";
		public const string OPEN_ANIM_CLOSING = "OPEN_ANIM_CLOSING";
		public const string OPEN_ANIM_ENDED = "OPEN_ANIM_ENDED";
		public string[] AnimationPrefabNames;
		public string[] SoundNames;
		public bool IsReady;
		public bool IsClearToComplete;
		protected Dictionary<string, UIParticleSystem> openAnimations;
		protected bool isOpenAnimationPlaying;
		protected EventDelegate eDel;
		protected EventDelegate readyDel;
		public UIParticleSystem currentAnimationPlaying;
		public int LoadedAnimations;
		private string _UIState;
		protected float timeToStep;

		/// <summary>
		/// Setting the state runs its segment: starting, looping and closing each play a prefab,
		/// and ended calls back the caller. Null or any other value is only stored.
		/// </summary>
		protected string UIState
		{
			get
			{
				return this._UIState;
			}
			set
			{
				this._UIState = value;
				string text = this._UIState;
				if (text != null)
				{
					if (text == "OPEN_ANIM_STARTING")
					{
						this.SetStartingSequence();
						return;
					}
					if (text == "OPEN_ANIM_LOOPING")
					{
						this.SetLoopingSequence();
						return;
					}
					if (text == "OPEN_ANIM_CLOSING")
					{
						this.SetEndingSequence();
						return;
					}
					if (text == "OPEN_ANIM_ENDED")
					{
						this.PingCaller();
						return;
					}
				}
			}
		}

		/// <summary>
		/// LoadedAnimations counts prefabs still loading. Each successful load parks the system
		/// inactive under this object, keyed by prefab name, and the ready callback fires once the
		/// count reaches zero. A prefab that loads as null or lacks a UIParticleSystem never lowers
		/// the count, so the sequence then never starts.
		/// </summary>
		protected void Init()
		{
			this.openAnimations = new Dictionary<string, UIParticleSystem>();
			for (int i = 0; i < this.AnimationPrefabNames.Length; i++)
			{
				string animPrefab = this.AnimationPrefabNames[i];
				LoadedAnimations++;
				ServiceLocator.ResourceCache.Create(animPrefab, base.gameObject, delegate(GameObject go)
				{
					if (go != null && go.transform != null && go.HasComponent<UIParticleSystem>())
					{
						UIParticleSystem component = go.GetComponent<UIParticleSystem>();
						component.m_target = this.Background;
						component.AutoStop = false;
						component.DepthOffset = 1000;
						this.openAnimations[animPrefab] = component;
						go.SetActive(false);
						base.gameObject.AddChild(go);
						go.transform.localScale = Vector3.one;
						go.transform.localPosition = Vector3.zero;
						this.LoadedAnimations--;
						if (this.LoadedAnimations <= 0 && this.readyDel != null)
						{
							this.readyDel.Execute();
							this.readyDel = null;
						}
					}
				});
			}
		}

		protected void Reset()
		{
			this.IsReady = false;
			this.IsClearToComplete = false;
			this.currentAnimationPlaying = null;
			// Null matches no state in the setter, so this only clears the value.
			this.UIState = null;
			this.isOpenAnimationPlaying = false;
			if (this.openAnimations != null)
			{
				for (int i = 0; i < this.openAnimations.Count; i++)
				{
					this.openAnimations.Clear();
				}
				this.openAnimations = null;
			}
			// Destroys every child, including the loaded animation prefabs, so the next StartAnim
			// loads them again.
			foreach (Transform item in base.transform)
			{
				UnityEngine.Object.Destroy(item.gameObject);
			}
			this.LoadedAnimations = 0;
		}

		/// <summary>
		/// Callbacks are stored as a target plus a method name; each is skipped when the target or
		/// its name is null. AnimationPrefabNames must be set, since Init reads it right away.
		/// </summary>
		public void StartAnim(MonoBehaviour target, string callback, string readyCallback = null)
		{
			if (target != null && callback != null)
			{
				this.eDel = new EventDelegate();
				this.eDel.target = target;
				this.eDel.methodName = callback;
			}
			if (target != null && readyCallback != null)
			{
				this.readyDel = new EventDelegate();
				this.readyDel.target = target;
				this.readyDel.methodName = readyCallback;
			}
			this.Init();
		}

		public void CompleteAnim()
		{
			IsClearToComplete = true;
		}

		protected void SetStartingSequence()
		{
			// SoundNames index 0 is the start sound and 1 is the loop sound, which the closing
			// segment stops. Index 2 is the closing sound, played 0.4 s into closing; missing
			// entries are skipped.
			if (this.SoundNames != null && this.SoundNames.Length > 0)
			{
				ServiceLocator.SoundManager.PlayClip(this.SoundNames[0]);
			}
			if (this.currentAnimationPlaying != null)
			{
				this.currentAnimationPlaying.gameObject.SetActive(false);
			}
			this.PlayAnim(this.AnimationPrefabNames[0]);
		}

		protected void SetLoopingSequence()
		{
			if (this.SoundNames != null && this.SoundNames.Length > 1)
			{
				ServiceLocator.SoundManager.PlayClip(this.SoundNames[1]);
			}
			if (this.currentAnimationPlaying != null)
			{
				this.currentAnimationPlaying.gameObject.SetActive(false);
			}
			this.PlayAnim(this.AnimationPrefabNames[1]);
			// PlayAnim may have set a step time for a non-looping system. Clearing it and forcing
			// loop on every particle system keeps this segment running until CompleteAnim.
			if (this.currentAnimationPlaying != null)
			{
				this.timeToStep = 0;
				ParticleSystem component = this.currentAnimationPlaying.GetComponent<ParticleSystem>();
				if (component != null)
				{
					component.loop = true;
				}
				ParticleSystem[] componentsInChildren = this.currentAnimationPlaying.GetComponentsInChildren<ParticleSystem>();
				for (int i = 0; i < componentsInChildren.Length; i++)
				{
					ParticleSystem particleSystem = componentsInChildren[i];
					particleSystem.loop = true;
				}
			}
		}

		protected void SetEndingSequence()
		{
			if (this.SoundNames != null && this.SoundNames.Length > 1)
			{
				ServiceLocator.SoundManager.StopClip(this.SoundNames[1]);
			}
			if (this.SoundNames != null && this.SoundNames.Length > 2)
			{
				this.SetTimeout(0.4f, () =>
				{
					ServiceLocator.SoundManager.PlayClip(this.SoundNames[2]);
				});
			}
			if (this.currentAnimationPlaying != null)
			{
				this.currentAnimationPlaying.gameObject.SetActive(false);
			}
			this.PlayAnim(this.AnimationPrefabNames[2]);
		}

		protected void PingCaller()
		{
			// Resetting before the callback means the caller sees an idle sequence with no loaded
			// animations.
			this.Reset();
			if (this.eDel != null)
			{
				this.eDel.Execute();
			}
			this.eDel = null;
		}

		protected void PlayNext()
		{
			string uIState = this.UIState;
			switch (uIState)
			{
				case OPEN_ANIM_STARTING:
					UIState = OPEN_ANIM_LOOPING;
					break;
				case OPEN_ANIM_LOOPING:
					UIState = OPEN_ANIM_CLOSING;
					break;
				case OPEN_ANIM_CLOSING:
					UIState = OPEN_ANIM_ENDED;
					break;
			}
		}

		private void Update()
		{
			this.OnUpdate();
		}

		protected virtual void OnUpdate()
		{
			// Starts once loading is done. The dictionary is keyed by prefab name, so duplicate
			// names in AnimationPrefabNames leave fewer than three entries and throw.
			if (!this.IsReady && this.LoadedAnimations == 0 && this.openAnimations != null)
			{
				if (this.openAnimations.Count != 3)
				{
					throw new Exception("Not enough animation segments to play full sequence " + this.openAnimations.Count);
				}
				this.IsReady = true;
				this.UIState = OPEN_ANIM_STARTING;
			}
			if (this.IsReady && this.currentAnimationPlaying != null)
			{
				ParticleSystem component = this.currentAnimationPlaying.gameObject.GetComponent<ParticleSystem>();
				if (component != null)
				{
					// After CompleteAnim, looping is turned off and the step time is set just
					// before the current cycle ends. With duration 2 s and time 1.5 s, num is 0
					// and the step comes 0.4 s from now.
					if (this.IsClearToComplete && this.UIState == OPEN_ANIM_LOOPING)
					{
						if (this.currentAnimationPlaying != null && component != null)
						{
							component.loop = false;
						}
						ParticleSystem[] componentsInChildren = this.currentAnimationPlaying.GetComponentsInChildren<ParticleSystem>();
						for (int i = 0; i < componentsInChildren.Length; i++)
						{
							ParticleSystem particleSystem = componentsInChildren[i];
							particleSystem.loop = false;
						}
						if (this.timeToStep == 0.0f)
						{
							int num = (int)Mathf.Floor(component.time / component.duration);
							if (num > 1)
							{
								this.timeToStep = Time.realtimeSinceStartup + (component.duration - component.duration * (float)num - 0.1f);
							}
							else
							{
								this.timeToStep = Time.realtimeSinceStartup + (component.duration - component.time - 0.1f);
							}
						}
					}
					// A segment advances when its particle system stops or its step time passes; a
					// timeToStep of 0 means no step time is set.
					if (!component.isPlaying || (this.timeToStep > 0.0f && Time.realtimeSinceStartup > this.timeToStep))
					{
						this.PlayNext();
					}
				}
			}
		}

		protected void PlayAnim(string key)
		{
			this.timeToStep = 0;
			// An unknown key plays nothing and leaves currentAnimationPlaying unchanged.
			if (this.openAnimations.ContainsKey(key))
			{
				UIParticleSystem value = this.openAnimations[key];
				this.currentAnimationPlaying = value;
				ParticleSystem component = value.gameObject.GetComponent<ParticleSystem>();
				if (!component.loop)
				{
					// Non-looping segments step 0.1 s before their duration ends, so a 1.5 s
					// system steps after 1.4 s.
					this.timeToStep = Time.realtimeSinceStartup + (component.duration - 0.1f);
				}
				currentAnimationPlaying.Play();
			}
		}
	}
}
