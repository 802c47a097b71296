/*
 * Sets up a screen once, from Unity's Start. It registers cameras, UI roots and gameboard sprites
 * in ServiceLocator's static fields, creates a tk2dUIManager, initialises EasyTouch when an
 * instance exists, and finally calls the OnStart hook. Each Update re-registers this controller as
 * ServiceLocator.currentScreen before calling OnUpdate. Scene code reaches ChangeScreens through
 * that reference.
 */
using UnityEngine;
using System;

public class BaseScreenController : MonoBehaviour
{
	private void Start()
	{
		this.findCameras();
		this.initializeSound();
		this.initializeUIManager();
		
		if (EasyTouch.instance != null)
		{
			EasyTouch.instance.InitEasyTouch();
		}
		
		this.OnStart();
	}
	
	protected void findCameras()
	{
		// any time we find these cameras we reset their depth to -1
		// this is because we need the HUD to use the highest depth
		// so we can block ourselves in to a modal focus for some dialogs
		if (ServiceLocator.HUDCamera == null || ServiceLocator.GameboardCamera == null || ServiceLocator.BlurCamera == null)
		{
			// The scan runs only while the HUD, gameboard or blur camera is unset. A Unity object
			// destroyed by a level load compares equal to null, so the next screen scans again.
			foreach (Camera camera in Camera.allCameras)
			{
				// The substring checks and the case-sensitive exact-name chain are independent, so
				// one camera can fill several fields. For example, a camera named "HUDTopCamera"
				// sets both HUDCamera and TOPCamera.
				if (camera.name.ToUpper().Contains("HUD"))
				{
					ServiceLocator.HUDCamera = camera.GetComponent<UICamera>();
				}
				
				if (camera.name.ToUpper().Contains("GAMEBOARD"))
				{
					ServiceLocator.GameboardCamera = camera.GetComponent<tk2dCamera>();
				}

				if(camera.name.ToUpper().Contains("BLUR"))
				{
					ServiceLocator.BlurCamera = camera.GetComponent<tk2dCamera>();
					// Deactivated right after it is found, which also drops it from
					// Camera.allCameras for later scans.
					ServiceLocator.BlurCamera.gameObject.SetActive(false);
				}

				if (camera.name == "BoardUICamera")
				{
					ServiceLocator.BoardUICamera = camera.GetComponent<tk2dCamera>();
				}
				else if (camera.name == "DialogCamera")
				{
					ServiceLocator.DialogCamera = camera.GetComponent<UICamera>();
				}
				else if (camera.name == "Dialog2Camera")
				{
					ServiceLocator.Dialog2Camera = camera.GetComponent<tk2dCamera>();
				}
				else if (camera.name == "Dialog3Camera")
				{
					ServiceLocator.Dialog3Camera = camera.GetComponent<tk2dCamera>();
				}
				else if (camera.name == "ToasterCamera")
				{
					ServiceLocator.ToasterCamera = camera.GetComponent<tk2dCamera>();
				}
				else if (camera.name == "SpotlightCamera")
				{
					ServiceLocator.SpotlightCamera = camera.GetComponent<tk2dCamera>();
				}
				else if (camera.name == "LoadingScreenCamera")
				{
					ServiceLocator.LoadingScreenCamera = camera.GetComponent<tk2dCamera>();
				}
				else if (camera.name == "SlideOutCamera")
				{
					ServiceLocator.SlideOutCamera = camera.GetComponent<tk2dCamera>();
				}
				else if (camera.name == "SlideOutMaskCamera")
				{
					ServiceLocator.SlideOutMaskCamera = camera.GetComponent<tk2dCamera>();
				}
				else if (camera.name == "Main Camera")
				{
					GameObject.Destroy(camera.gameObject);
				}
				
				if (camera.name.ToUpper().Contains("TOP"))
				{
					ServiceLocator.TOPCamera = camera.GetComponent<tk2dCamera>();
				}
			}
		}		
	}
	
	protected void initializeSound()
	{
	}

	protected void initializeUIManager()
	{
		// The scene must contain objects named AlphaTexture, AdditiveTexture and SpotlightTexture,
		// because GetComponent is called directly on each Find result.
		ServiceLocator.GameboardUIRoot = GameObject.Find("UI Root (Gameboard)");
		ServiceLocator.HUDUIRoot = GameObject.Find("UI Root (HUD)");
		ServiceLocator.OverlayUIRoot = GameObject.Find("UI Root (Overlay)");
		
		ServiceLocator.GameboardAlpha = GameObject.Find("AlphaTexture").GetComponent<tk2dSprite>();
		ServiceLocator.GameboardAdditive = GameObject.Find("AdditiveTexture").GetComponent<tk2dSprite>();
		ServiceLocator.GameboardSpotlight = GameObject.Find("SpotlightTexture").GetComponent<tk2dSprite>();
		
		GameObject obj = new GameObject();
		obj.name = "UI Manager";
		obj.AddComponent<tk2dUIManager>();
		
		//Figure out which camera we need and then pass it over to the UIManager.
		foreach (Camera camera in Camera.allCameras)
		{	
			// If several names contain DIALOG2, the last one in Camera.allCameras wins. If none
			// match, no camera is assigned here.
			if (camera.name.ToUpper().Contains("DIALOG2"))
			{
				obj.GetComponent<tk2dUIManager>().UICamera = camera;
			}
		}
	}
	
	public virtual bool HUDEnabled { get { return false; } }
	
	public virtual void OnStart() {}  // Meant to be overridden by Screen Controller subclasses

	public void ChangeScreens(String newScreen)
    {
		Application.LoadLevel(newScreen);
    }
	
	private void Update()
	{
		// Set every frame, so whichever controller updated most recently is the one ServiceLocator
		// exposes.
		ServiceLocator.currentScreen = this;
		this.OnUpdate();	
	}

	public virtual void OnUpdate()
	{
	}
}
