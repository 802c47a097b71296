// Stand-in for NGUI's tweeners: each frame (Update) they move from `from` to `to` over duration,
// apply the value to the widget or transform, and at the end run onFinished.
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
}

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }

	public static UITweener current;
	public Method method;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private bool mStarted;
	private float mStartTime;
	private float mDirection = 1f;
	private float mFactor;

	public AnimationOrTween.Direction direction { get { return this.mDirection < 0f ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; } }

	public void SetOnFinished(EventDelegate.Callback del) { EventDelegate.Set(this.onFinished, del); }
	public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(this.onFinished, del); }

	public void Play() { this.Play(true); }
	public void PlayForward() { this.Play(true); }
	public void PlayReverse() { this.Play(false); }
	public void Toggle() { this.Play(this.mDirection < 0f); }

	public void Play(bool forward)
	{
		this.mDirection = forward ? 1f : -1f;
		if (!this.enabled)
		{
			this.enabled = true;
			this.mStarted = false;
		}
		this.Update();
	}

	public void ResetToBeginning()
	{
		this.mStarted = false;
		this.mFactor = this.mDirection < 0f ? 1f : 0f;
		this.Sample(this.mFactor);
	}

	protected void Update()
	{
		float time = Time.time;
		if (!this.mStarted)
		{
			this.mStarted = true;
			this.mStartTime = time + this.delay;
			return;
		}
		if (time < this.mStartTime) return;
		this.mFactor += this.duration > 0f ? this.mDirection * Time.deltaTime / this.duration : this.mDirection;
		if (this.mFactor > 0f && this.mFactor < 1f)
		{
			this.Sample(this.mFactor);
			return;
		}
		this.mFactor = Mathf.Clamp01(this.mFactor);
		this.Sample(this.mFactor);
		this.enabled = false;
		// A callback that sets new finish handlers replaces the list; otherwise it stays.
		UITweener prev = current;
		current = this;
		List<EventDelegate> run = this.onFinished;
		this.onFinished = new List<EventDelegate>();
		try { EventDelegate.Execute(run); }
		finally
		{
			if (this.onFinished.Count == 0) this.onFinished = run;
			current = prev;
		}
	}

	private void Sample(float factor)
	{
		float v = factor;
		if (this.method == Method.EaseIn) v = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - v));
		else if (this.method == Method.EaseOut) v = Mathf.Sin(0.5f * Mathf.PI * v);
		else if (this.method == Method.EaseInOut) v = v - Mathf.Sin(v * 2f * Mathf.PI) / (2f * Mathf.PI);
		this.OnUpdate(v);
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float f)
	{
		UIRect rect = this.GetComponent<UIRect>();
		if (rect != null) rect.alpha = Mathf.Lerp(this.from, this.to, f);
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float f)
	{
		UIWidget w = this.GetComponent<UIWidget>();
		if (w != null) w.color = Color.Lerp(this.from, this.to, f);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float f) { this.transform.localPosition = Vector3.Lerp(this.from, this.to, f); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float f) { this.transform.localScale = Vector3.Lerp(this.from, this.to, f); }
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float f) { this.transform.localRotation = Quaternion.Euler(Vector3.Lerp(this.from, this.to, f)); }
}
