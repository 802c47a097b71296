/*
 * Base component for a scene root. Unity's Awake and Update are passed on to the virtual OnAwake
 * and OnUpdate, so subclasses override those instead of the Unity messages. The default OnAwake
 * and OnHide both deactivate the root, so a scene stays hidden until other code activates it. The
 * remaining hooks are empty defaults for steps around a scene change.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseScene : MonoBehaviour
{
	protected Dictionary<string, GameObject> IntializedObjects = new Dictionary<string, GameObject>();
	protected List<string> QueuedInactiveObjects = new List<string>();

	private void Awake()
	{
		this.OnAwake();
	}

	#region Events

	public virtual void HandleEscapeIntent() { }
	
	public virtual bool ShowChat()
	{
		return true;
	}
	
	public virtual void OnAwake()
	{
		this.gameObject.SetActive(false); // Turn the root of this scene off until we need it
	}

	private void Start() { }

	public virtual void OnHide()
	{
		this.gameObject.SetActive(false);
	}

	public virtual void OnShow()
	{
	}

	public virtual void OnQueueSceneChange()	{}

	public virtual void OnSceneIsAboutToBeShown()	{}

	public virtual void OnSceneTransitionComplete() {}

	public virtual void OnCancelSceneChange()	{}

	private void Update()
	{
		this.OnUpdate();
	}

	public virtual void OnUpdate()
	{
	}

	public virtual void OnSceneReady() { }

	public virtual void OnLoadingScreenHide() { }

	#endregion

	/// <summary>
	/// Reparents the object under this scene root. A null argument is ignored.
	/// </summary>
	public virtual void addObjectToScene(GameObject go)
	{
		if(go != null)
			go.transform.parent = this.transform;
	}
	
	public virtual bool HUDEnabled { get { return false; } }
}
