using System;
using UnityEngine;

/// <summary>
/// The screen that covers a scene change (ServiceLocator.LoadingScreen). Hide runs
/// HideBeginCallback once, as the cover starts to lift.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
	public Action HideBeginCallback;

	public bool IsShowing { get; private set; }
	public bool PlayingTransition { get; private set; }

	public void Show(bool playTransition = false)
	{
		IsShowing = true;
		PlayingTransition = playTransition;
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		IsShowing = false;
		PlayingTransition = false;
		Action callback = HideBeginCallback;
		HideBeginCallback = null;
		if (callback != null)
		{
			callback();
		}
		gameObject.SetActive(false);
	}
}
