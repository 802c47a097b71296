using System;
using UnityEngine;

/// <summary>
/// Base of every popup. UIManager makes it from its prefab and shows it once it reports ready
/// (OnPopupReady): the open animation plays and OnOpen runs. Close hands it back to UIManager,
/// which runs Cleanup and destroys it.
/// </summary>
public class PopupBehavior : MonoBehaviour
{
	public enum OpenTween { Scale, FadeIn }

	public OpenTween TweenStyle = OpenTween.Scale;
	public bool UseStandardAnimations = true;
	// Whether the town camera goes back to the selected building when the popup closes.
	public bool RefocusOnBuilding = true;
	public bool ShowUnderlay = true;
	// The underlay sits just below the popup; off, it keeps the depth of the popup below.
	public bool AdjustUnderlay = true;

	[NonSerialized] public bool Initialized;
	[NonSerialized] public bool IsReady;
	[NonSerialized] public bool IsOpen;
	[NonSerialized] public bool IsClosed;
	[NonSerialized] public bool ShowMask;

	// The dark mask behind the popup; a tap on it is OnInterceptorClick.
	public GameObject Underlay { get; set; }

	public virtual void OnOpen()
	{
	}

	public virtual void PlayOpenAnim()
	{
		if (!UseStandardAnimations)
		{
			return;
		}
		UITweener tween;
		if (TweenStyle == OpenTween.FadeIn)
		{
			TweenAlpha alpha = gameObject.GetComponent<TweenAlpha>();
			if (alpha == null)
			{
				alpha = gameObject.AddComponent<TweenAlpha>();
			}
			alpha.from = 0f;
			alpha.to = 1f;
			alpha.duration = 0.25f;
			tween = alpha;
		}
		else
		{
			TweenScale scale = gameObject.GetComponent<TweenScale>();
			if (scale == null)
			{
				scale = gameObject.AddComponent<TweenScale>();
			}
			scale.from = new Vector3(0.9f, 0.9f, 1f);
			scale.to = Vector3.one;
			scale.duration = 0.2f;
			scale.method = UITweener.Method.EaseOut;
			tween = scale;
		}
		// The panels' prefabs end their intro tween in OnIntroTweenComplete.
		tween.SetOnFinished(() => this.SendMessage("OnIntroTweenComplete", SendMessageOptions.DontRequireReceiver));
		tween.ResetToBeginning();
		tween.PlayForward();
	}

	/// <summary>
	/// How long the open animation of part of the popup lasts: its longest tween, delay included.
	/// </summary>
	public float GetOpenAnimTime(GameObject go)
	{
		float time = 0f;
		foreach (UITweener tween in go.GetComponentsInChildren<UITweener>())
		{
			time = Mathf.Max(time, tween.delay + tween.duration);
		}
		return time;
	}

	public virtual void Close()
	{
		ServiceLocator.UIManager.ClosePopup(this);
	}

	/// <summary>
	/// Runs once the popup has left the screen, just before it is destroyed.
	/// </summary>
	public virtual void Cleanup()
	{
	}

	// The back key.
	public virtual void HandleEscapeIntent()
	{
		if (!IsLockedPopup())
		{
			Close();
		}
	}

	// A tap on the underlay, outside the popup.
	public virtual void OnInterceptorClick()
	{
		if (!IsLockedPopup())
		{
			Close();
		}
	}

	// A locked popup stays through the back key, taps outside and CloseAllPopups(false).
	public virtual bool IsLockedPopup()
	{
		return false;
	}

	// The popup's data changed elsewhere: redraw.
	public virtual void OnSync()
	{
	}

	public virtual void OnAnotherPopupClosed()
	{
	}
}
