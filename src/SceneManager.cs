using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the game's scenes (ServiceLocator.SceneManager) by name and shows one at a time. A change
/// is a transition until the new scene is ready: map scenes report that themselves once their
/// map is loaded (OnSceneReady), other scenes are ready when shown. Then the queued popups show,
/// the loading screen lifts and OnSceneTransitionCompleteCallback runs once.
/// </summary>
public class SceneManager : MonoBehaviour
{
	public string ActiveScene;
	public Action OnSceneTransitionCompleteCallback;

	private Dictionary<string, BaseScene> scenes = new Dictionary<string, BaseScene>();

	public bool IsSceneTransitioning { get; private set; }

	public void AddScene(string name, BaseScene scene)
	{
		this.scenes[name] = scene;
	}

	public BaseScene GetActiveScene()
	{
		BaseScene scene;
		return this.ActiveScene != null && this.scenes.TryGetValue(this.ActiveScene, out scene) ? scene : null;
	}

	/// <summary>
	/// Hides the active scene (the same one too, so it shows afresh) and shows the named one; an
	/// unknown name is logged and changes nothing. The other arguments are the callers' transition
	/// options; the change looks the same either way here.
	/// </summary>
	public void ShowScene(string name, bool playTransition = false, bool hideLoadingScreen = false, object data = null)
	{
		BaseScene next;
		if (!this.scenes.TryGetValue(name, out next))
		{
			GameLog.error("No scene named " + name);
			return;
		}
		BaseScene current = this.GetActiveScene();
		if (current != null)
		{
			current.OnHide();
		}
		this.IsSceneTransitioning = true;
		this.ActiveScene = name;
		next.OnSceneIsAboutToBeShown();
		next.gameObject.SetActive(true);
		next.OnShow();
		if (!(next is MapScene))
		{
			this.OnSceneReady();
		}
	}

	public void OnSceneReady()
	{
		BaseScene scene = this.GetActiveScene();
		scene.OnSceneReady();
		this.IsSceneTransitioning = false;
		if (ServiceLocator.UIManager != null)
		{
			ServiceLocator.UIManager.OnSceneChanged();
		}
		if (ServiceLocator.LoadingScreen != null && ServiceLocator.LoadingScreen.IsShowing)
		{
			ServiceLocator.LoadingScreen.Hide();
		}
		scene.OnSceneTransitionComplete();
		Action callback = this.OnSceneTransitionCompleteCallback;
		this.OnSceneTransitionCompleteCallback = null;
		if (callback != null)
		{
			callback();
		}
	}
}
