/*
 * Checks start-up: the environment settings read from the file and from the host, a screen
 * controller's first frame finding cameras and UI roots by object name before it changes screens,
 * and a scene that hides on Awake and passes updates on. Each test starts from Engine.Reset and
 * steps frames by hand.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StartTests
{
	/// <summary>
	/// Counts OnStart calls, so the test can check the screen starts exactly once.
	/// </summary>
	private class CountingScreen : BaseScreenController
	{
		public int Started;
		public override void OnStart() { this.Started++; }
	}

	private class CountingScene : BaseScene
	{
		public int Updates;
		public override void OnUpdate() { this.Updates++; }
	}

	[Fact]
	public void EnvironmentLoadsFromFileAndTheCallbackRunsOnce()
	{
		Engine.Reset();
		int calls = 0;
		// The callback runs once the settings from the file are loaded.
		GameEnvironment.Load(() => calls++);
		Assert.Equal("local", GameConstants.ENVIRONMENT);
		Assert.Equal("1.0.0", GameConstants.APP_VERSION);
		Assert.Equal(1, calls);

		// A later message from the host changes the settings but does not run the load callback
		// again.
		ServiceLocator.ExternalInterface.ReceiveEnvironment("{\"ENVIRONMENT\":\"stage\",\"BASE_SERVER_URL\":\"http://127.0.0.1:9/\"}");
		Assert.Equal(1, calls);
		Assert.Equal("stage", GameEnvironment.ENVIRONMENT);
		Assert.Equal("http://127.0.0.1:9/", GameConstants.BASE_SERVER_URL);
		// Clears the override the host URL set, so it does not carry into later tests.
		GameConstants.BASE_SERVER_URL_OVERRIDE = null;
	}

	[Fact]
	public void AHostEnvironmentSentBeforeTheLoadOverridesTheFile()
	{
		Engine.Reset();
		// The interface is set up by hand here, because Load has not run yet.
		ServiceLocator.ExternalInterface = ExternalInterface.Init();
		ServiceLocator.ExternalInterface.ReceiveEnvironment("{\"ENVIRONMENT\":\"stage\"}");
		int calls = 0;
		GameEnvironment.Load(() => calls++);
		Assert.Equal("stage", GameEnvironment.ENVIRONMENT);
		Assert.Equal(1, calls);
	}

	[Fact]
	public void ScreenStartFindsCamerasAndRootsThenChangesScreens()
	{
		Engine.Reset();
		// Cleared so the assertion below shows that OnStart found the camera.
		ServiceLocator.HUDCamera = null;
		foreach (string name in new[] { "HUDCamera", "GameboardCamera", "BlurCamera", "Dialog2Camera" })
		{
			GameObject cam = new GameObject(name);
			cam.AddComponent<Camera>();
			cam.AddComponent<UICamera>();
			cam.AddComponent<tk2dCamera>();
		}
		new GameObject("UI Root (HUD)");
		foreach (string name in new[] { "AlphaTexture", "AdditiveTexture", "SpotlightTexture" })
		{
			new GameObject(name).AddComponent<tk2dSprite>();
		}
		CountingScreen screen = new GameObject("Screen").AddComponent<CountingScreen>();
		string loaded = null;
		// Captures the level name instead of loading the level.
		Application.LevelLoader = name => loaded = name;
		Engine.Step();

		Assert.Equal(1, screen.Started);
		Assert.Equal("HUDCamera", ServiceLocator.HUDCamera.name);
		Assert.False(ServiceLocator.BlurCamera.gameObject.activeSelf);
		Assert.NotNull(ServiceLocator.HUDUIRoot);
		Assert.Null(ServiceLocator.OverlayUIRoot);
		Assert.Equal("Dialog2Camera", GameObject.Find("UI Manager").GetComponent<tk2dUIManager>().UICamera.name);
		Assert.Same(screen, ServiceLocator.currentScreen);

		screen.ChangeScreens("TitleScreen");
		// The screen change takes effect on the next frame.
		Engine.Step();
		Assert.Equal("TitleScreen", loaded);
	}

	[Fact]
	public void ASceneHidesOnAwakeAndForwardsUpdates()
	{
		Engine.Reset();
		CountingScene scene = new GameObject("Scene").AddComponent<CountingScene>();
		// Awake has already deactivated the scene.
		Assert.False(scene.gameObject.activeSelf);
		scene.gameObject.SetActive(true);
		Engine.Step();
		Engine.Step();
		Assert.Equal(2, scene.Updates);
		GameObject child = new GameObject("Child");
		scene.addObjectToScene(child);
		scene.OnHide();
		Assert.False(child.activeInHierarchy);
	}
}
