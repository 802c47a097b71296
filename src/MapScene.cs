using UnityEngine;

/// <summary>
/// The scene that shows a town's map: one object a building of GameState.Map under
/// FixtureContainer, named by its entity id, labelled with its name.
/// </summary>
public class MapScene : BaseScene
{
	public const string NAME = "MapScene";

	public GameObject FixtureContainer;

	public override bool HUDEnabled { get { return true; } }

	/// <summary>
	/// Shakes the map by value units for duration seconds.
	/// </summary>
	public void ShakeCamera(float value, float duration)
	{
		iTween.ShakePosition(this.gameObject, iTween.Hash("amount", new Vector3(value, value, 0f), "time", duration));
	}

	public override void OnSceneIsAboutToBeShown()
	{
		this.RefreshAllInteractions();
	}

	/// <summary>
	/// Brings every fixture's object up to date with the game state: new buildings appear, sold
	/// ones go.
	/// </summary>
	public virtual void RefreshAllInteractions()
	{
		if (GameState.Map == null)
		{
			return;
		}
		foreach (Transform child in this.FixtureContainer.transform)
		{
			if (!GameState.Map.Fixtures.ContainsKey(child.name))
			{
				Destroy(child.gameObject);
			}
		}
		foreach (EntityPersistentData fixture in GameState.Map.Fixtures.Values)
		{
			Transform existing = this.FixtureContainer.transform.Find(fixture.EntityId);
			GameObject go = existing != null ? existing.gameObject : NGUITools.AddChild(this.FixtureContainer);
			go.name = fixture.EntityId;
			UILabel label = go.GetComponent<UILabel>() ?? go.AddComponent<UILabel>();
			int level = fixture.Upgrade != null ? fixture.Upgrade.UpgradeLevel : 1;
			label.text = JB.GetEntityFriendlyName(fixture.EntityTemplateId) + " " + JB.LocWithParams("building_level_label", Hash.Create("level", level.ToString()));
		}
	}

	// SCRATCH (town2 owns these)
	public bool CloseGate() { return false; }
	public void DeselectActiveFixture() {}
	public void DisableAllTouchInteractions() {}
	public void EnableAllInteractions() {}
	public void EnableAllTouchInteractions() {}
	public GameObject GetFixtureByPosition(int xPos, int yPos) { return null; }
	public void GetTileFracAtPosition(Vector3 position, out int x, out int y) { x = (int)(position.x / 100); y = (int)(position.y / 100); }
	public Vector3 GetTilePosition(float x, float y) { return new Vector3(x * 100, y * 100, 0); }
	public bool fixturesLoaded; public string groundLayerAsset; public Vector3 groundLayerPosition; public GameObject HUD; public GameObject HudObjectTouched;
	public void InitCamera() {} public void InitEasyTouch() {} public Vector3 initialCameraPosition; public float initialCameraZoom; public void InitMap() {}
	public void LoadFixture(FixtureComponent fixture, AssetComponent asset, EntityPersistentData value, bool a, bool b, bool c) {}
	public bool mapLoaded; public float MaxX, MaxY, maxZoom, MinX, MinY, minZoom; public void MoveWorld(Vector3 w) {} public Vector2 nativeResolution;
	public virtual void OnClick(Gesture gesture) {} public virtual void OnFinishedLoading() {}
	protected virtual void OnFixtureLoaded(string entityId, string entityTemplateId, GameObject fixture, EntityPersistentData fixtureData) {}
	public void OnRigsLoaded() {} public virtual void OnUIClosed(bool refocusOnBuilding) {} public void ProcessAutoPopups() {}
	public void RebuildLayer(object guideLayerTileMap, int i) {} public void RemoveOverlay() {} public int requestedFixtures; public tk2dCamera sceneCamera; public Vector2 screenDimensions;
	public virtual void SetupAmbienceSources() {} public void ShowOverlay(int d) {} public virtual void StopAmbienceSources() {}
	public Vector2 targetResolution; public MapTerrain Terrain; public float tileWidth; public float transitionCameraZoom; public Vector2 TransitionZoomBounds;
	protected void Update() {} public void UpdateCameraBounds() {} public Vector2 WorldMax; public Vector2 WorldMin; public Vector2 zoomPoint; public void MaybeDoDailyBonus() {}
}
