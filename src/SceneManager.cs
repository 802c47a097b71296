using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the game's scenes (ServiceLocator.SceneManager) by name and shows one at a time.
/// </summary>
public class SceneManager : MonoBehaviour
{
	public string ActiveScene;

	private Dictionary<string, BaseScene> scenes = new Dictionary<string, BaseScene>();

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
	/// Hides the active scene and shows the named one; an unknown name is logged and changes
	/// nothing.
	/// </summary>
	public void ShowScene(string name)
	{
		BaseScene next;
		if (!this.scenes.TryGetValue(name, out next))
		{
			GameLog.error("No scene named " + name);
			return;
		}
		BaseScene current = this.GetActiveScene();
		if (current != null && current != next)
		{
			current.OnHide();
		}
		this.ActiveScene = name;
		next.OnSceneIsAboutToBeShown();
		next.gameObject.SetActive(true);
		next.OnShow();
		next.OnSceneTransitionComplete();
	}
}
