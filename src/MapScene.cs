using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene that shows a town's map: one object a building of GameState.Map under
/// FixtureContainer, named by its entity id, labelled with its name, placed on its tile and
/// carrying an InteractionController; a tap selects it and opens its menu. Tiles are diamonds
/// tileWidth wide and half as high, tile (0, 0) at the container's origin.
/// </summary>
public class MapScene : BaseScene
{
	public const string NAME = "MapScene";

	public GameObject FixtureContainer;
	[System.NonSerialized] public GameObject HUD;
	public float tileWidth = 128f;

	[System.NonSerialized] public MapRigsManager Rigs;
	protected InteractionController activeFixture;
	// The building being placed (EnableBuyPlacementState) and its spot.
	[System.NonSerialized] public GameObject Placement;
	private UILabel placementLabel;
	private string placingTemplateId;
	private int placeX, placeY;
	private GameObject overlay;

	// Loading: the fixtures asked for and made, and whether the heroes' rigs are in.
	[System.NonSerialized] public bool mapLoaded, fixturesLoaded;
	[System.NonSerialized] public int requestedFixtures;
	private int loadedFixtures;
	private bool rigsLoaded, gateClosed;
	public MapTerrain Terrain;
	public string groundLayerAsset;
	public Vector3 groundLayerPosition;

	// Camera: the view is targetResolution world units at zoom 1; its centre stays inside
	// MinX..MaxX/MinY..MaxY, so the view never leaves WorldMin..WorldMax.
	[System.NonSerialized] public tk2dCamera sceneCamera;
	public Vector2 nativeResolution = new Vector2(1024f, 768f), targetResolution = new Vector2(1024f, 768f), screenDimensions;
	public Vector3 initialCameraPosition;
	public float initialCameraZoom = 1f, transitionCameraZoom = 1f, minZoom = 0.35f, maxZoom = 1f;
	public Vector2 TransitionZoomBounds = Vector2.one, WorldMin, WorldMax, zoomPoint;
	[System.NonSerialized] public float MinX, MaxX, MinY, MaxY;
	// The HUD object the current touch began on (null for a touch on the map).
	[System.NonSerialized] public GameObject HudObjectTouched;

	public override bool HUDEnabled { get { return true; } }

	/// <summary>
	/// Shakes the map by value units for duration seconds.
	/// </summary>
	public void ShakeCamera(float value, float duration)
	{
		iTween.ShakePosition(this.gameObject, iTween.Hash("amount", new Vector3(value, value, 0f), "time", duration));
	}

	public List<InteractionController> FixtureControllers
	{
		get { return new List<InteractionController>(this.FixtureContainer.GetComponentsInChildren<InteractionController>(true)); }
	}

	/// <summary>
	/// The entity id of the town's forge, or null when it has none.
	/// </summary>
	public string FindForgeBuilding()
	{
		InteractionController forge = this.FixtureControllers.Find(ic => ic.GetComponent<ForgeInteraction>() != null);
		return forge != null ? forge.EntityId : null;
	}

	public override void OnSceneIsAboutToBeShown()
	{
		this.RefreshAllInteractions();
	}

	// The town's map is the game state's, loaded already; the player's heroes walk it.
	public override void OnShow()
	{
		if (this.Rigs == null)
		{
			this.Rigs = new MapRigsManager(this, GameState.Map, GameState.Player, false);
		}
		this.Rigs.RefreshHeroes();
		MapScene.SyncTownHUD();
		this.OnFinishedLoading();
	}

	public virtual void OnFinishedLoading()
	{
		ServiceLocator.SceneManager.OnSceneReady();
	}

	public override void OnHide()
	{
		EasyTouch.On_SimpleTap -= this.OnClick;
		EasyTouch.On_TouchStart -= this.OnTouchStart;
		this.StopAmbienceSources();
		base.OnHide();
	}

	protected void Update()
	{
		this.OnUpdate();
	}

	/// <summary>
	/// Starts a map load: the ground layer (groundLayerAsset at groundLayerPosition, when it has
	/// art), the terrain with its hidden guide layer, and the map's ambience.
	/// </summary>
	public void InitMap()
	{
		this.loadedFixtures = 0;
		this.fixturesLoaded = this.rigsLoaded = this.gateClosed = false;
		this.FixtureContainer.DestroyAllChildrenRIGHTNOW();
		GameObject ground = string.IsNullOrEmpty(this.groundLayerAsset) ? null : ServiceLocator.ResourceCache.FetchPrefabFromDisk(this.groundLayerAsset);
		if (ground != null)
		{
			this.gameObject.AddChild(ground);
			ground.transform.position = this.groundLayerPosition;
		}
		this.Terrain = new MapTerrain(this.gameObject);
		this.mapLoaded = true;
		this.SetupAmbienceSources();
	}

	/// <summary>
	/// Makes a building's object under FixtureContainer on its tile (tile offsets included; higher
	/// on the map lies further back) and reports it loaded. An interactive one gets its menu
	/// (selected at once with select); showLevel adds the level to its label.
	/// </summary>
	public void LoadFixture(FixtureComponent fixture, AssetComponent asset, EntityPersistentData data, bool interactive, bool select, bool showLevel)
	{
		GameObject go = NGUITools.AddChild(this.FixtureContainer);
		go.name = data.EntityId;
		int level = data.Upgrade != null ? data.Upgrade.UpgradeLevel : 1;
		go.AddComponent<UILabel>().text = JB.GetEntityFriendlyName(data.EntityTemplateId) + (showLevel ? " " + JB.LocWithParams("building_level_label", Hash.Create("level", level.ToString())) : "");
		Vector3 pos = this.GetTilePosition(data.Fixture.XPos + data.Fixture.XTileOffset, data.Fixture.YPos + data.Fixture.YTileOffset);
		pos.z = pos.y / 10f - 1000f;
		go.transform.position = pos;
		if (interactive)
		{
			InteractionController ic = go.AddComponent<InteractionController>();
			ic.Init(data, GameState.IsViewingAnotherPlayer);
			if (select)
			{
				this.SelectFixture(ic);
			}
		}
		this.OnFixtureLoaded(data.EntityId, data.EntityTemplateId, go, data);
	}

	// Once every requested fixture and the rigs are in, the map has finished loading.
	protected virtual void OnFixtureLoaded(string entityId, string entityTemplateId, GameObject fixture, EntityPersistentData fixtureData)
	{
		if (++this.loadedFixtures == this.requestedFixtures)
		{
			this.fixturesLoaded = true;
			if (this.rigsLoaded)
			{
				this.OnFinishedLoading();
			}
		}
	}

	public void OnRigsLoaded()
	{
		this.rigsLoaded = true;
		if (this.fixturesLoaded)
		{
			this.OnFinishedLoading();
		}
	}

	/// <summary>
	/// Closes the map's gate behind the attackers: true the first time, when the map has a
	/// gatehouse.
	/// </summary>
	public bool CloseGate()
	{
		if (this.gateClosed || GameState.Map == null)
		{
			return false;
		}
		foreach (EntityPersistentData f in GameState.Map.Fixtures.Values)
		{
			GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(f.EntityTemplateId);
			if (template != null && template.Inherits("e_building_gatehouse_base"))
			{
				return this.gateClosed = true;
			}
		}
		return false;
	}

	/// <summary>
	/// Redraws a tile map layer: one guide tile (at depth layer) on every tile a building covers.
	/// </summary>
	public void RebuildLayer(GameObject tileMap, int layer)
	{
		foreach (Transform child in new List<Transform>(tileMap.transform.GetComponentsInChildren<Transform>(true)))
		{
			if (child != tileMap.transform)
			{
				Destroy(child.gameObject);
			}
		}
		foreach (EntityPersistentData f in GameState.Map.Fixtures.Values)
		{
			GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(f.EntityTemplateId);
			FixtureComponent size = template != null ? template.GetComponent<FixtureComponent>() : null;
			for (int x = 0; f.Fixture != null && x < (size != null ? size.XSize : 1); x++)
			{
				for (int y = 0; y < (size != null ? size.YSize : 1); y++)
				{
					UISprite tile = NGUITools.AddChild(tileMap).AddComponent<UISprite>();
					tile.spriteName = "guide_tile";
					tile.depth = layer;
					tile.transform.position = this.GetTilePosition(f.Fixture.XPos + x, f.Fixture.YPos + y);
				}
			}
		}
	}

	/// <summary>
	/// Takes the gameboard camera to initialCameraPosition at initialCameraZoom, inside the bounds.
	/// </summary>
	public void InitCamera()
	{
		this.sceneCamera = ServiceLocator.GameboardCamera;
		this.screenDimensions = new Vector2(Screen.width, Screen.height);
		if (this.sceneCamera != null)
		{
			this.sceneCamera.ZoomFactor = Mathf.Clamp(this.initialCameraZoom, this.minZoom, this.maxZoom);
			this.sceneCamera.transform.position = this.initialCameraPosition;
			this.UpdateCameraBounds();
			this.MoveWorld(Vector3.zero);
		}
	}

	public void UpdateCameraBounds()
	{
		Vector2 half = this.targetResolution / (2f * (this.sceneCamera != null ? this.sceneCamera.ZoomFactor : 1f));
		this.MinX = this.WorldMin.x + half.x;
		this.MaxX = this.WorldMax.x - half.x;
		this.MinY = this.WorldMin.y + half.y;
		this.MaxY = this.WorldMax.y - half.y;
		// A view wider (higher) than the world stays on its middle.
		if (this.MinX > this.MaxX)
		{
			this.MinX = this.MaxX = (this.WorldMin.x + this.WorldMax.x) / 2f;
		}
		if (this.MinY > this.MaxY)
		{
			this.MinY = this.MaxY = (this.WorldMin.y + this.WorldMax.y) / 2f;
		}
	}

	// Moves the camera by delta, kept inside the bounds.
	public void MoveWorld(Vector3 delta)
	{
		if (this.sceneCamera == null)
		{
			return;
		}
		Vector3 pos = this.sceneCamera.transform.position + delta;
		pos.x = Mathf.Clamp(pos.x, this.MinX, this.MaxX);
		pos.y = Mathf.Clamp(pos.y, this.MinY, this.MaxY);
		this.sceneCamera.transform.position = pos;
	}

	public void InitEasyTouch()
	{
		EasyTouch.On_SimpleTap -= this.OnClick;
		EasyTouch.On_SimpleTap += this.OnClick;
		EasyTouch.On_TouchStart -= this.OnTouchStart;
		EasyTouch.On_TouchStart += this.OnTouchStart;
	}

	private void OnTouchStart(Gesture gesture)
	{
		GameObject touched = gesture.pickObject;
		this.HudObjectTouched = touched != null && this.HUD != null && touched.transform.IsChildOf(this.HUD.transform) ? touched : null;
	}

	// A tap on the map off any building closes the selected building's menu.
	public virtual void OnClick(Gesture gesture)
	{
		if (this.HudObjectTouched == null && (gesture.pickObject == null || gesture.pickObject.GetComponentInParent<InteractionController>() == null))
		{
			this.DeselectActiveFixture();
		}
	}

	// A closed screen gives the map back its touch; the building stays selected with refocusOnBuilding.
	public virtual void OnUIClosed(bool refocusOnBuilding)
	{
		if (!refocusOnBuilding)
		{
			this.DeselectActiveFixture();
		}
		this.EnableAllTouchInteractions();
	}

	// The popups the town opens by itself on arrival; like the daily messages (MOTDManager), they
	// wait until the first play is done.
	public void ProcessAutoPopups()
	{
		if (GameState.Player.HasCompletedFTUE)
		{
			this.MaybeDoDailyBonus();
			this.MaybeShowMessages();
			ServiceLocator.PvpManager.ShowNewDefendResults();
		}
	}

	// Each live message of the day that is due to pop up shows in the plain one-button popup.
	public void MaybeShowMessages()
	{
		MOTDManager motd = new MOTDManager();
		motd.CheckForNewMOTDs();
		if (GameState.NumberOfOutstandingMOTDs == 0)
		{
			return;
		}
		foreach (DailyMessageComponent message in motd.GetAllDailyMessages())
		{
			if (message.ShouldAutoPop())
			{
				ServiceLocator.UIManager.QueuePopup<OneButtonPopup>("DefaultPopup", true).Setup(JB.Loc(message.Title), JB.Loc(message.BodyText), JB.Loc(message.ButtonText), null, null);
				message.RecordImpression();
				motd.RecordImpression(message, false);
			}
		}
	}

	// Offers today's daily bonus unless it is claimed or already on screen.
	public void MaybeDoDailyBonus()
	{
		DailyBonusManager bonus = ServiceLocator.DailyBonusManager;
		if (bonus != null && bonus.CanClaimToday() && ServiceLocator.UIManager.GetPopup<DailyBonusPopup>() == null)
		{
			DailyBonusPopup popup = ServiceLocator.UIManager.QueuePopup<DailyBonusPopup>("DailyBonusPopup", true, true);
			if (popup != null)
			{
				popup.Setup(bonus.GetDailyBonuses());
			}
		}
	}

	// The town has no ambient sound sources of its own; maps with some add them here.
	public virtual void SetupAmbienceSources() { }

	public virtual void StopAmbienceSources() { }

	/// <summary>
	/// Brings every fixture's object up to date with the game state: new buildings appear, sold
	/// ones go, a building that became another template (an upgrade) is made anew, and each
	/// building's menu is refreshed.
	/// </summary>
	public virtual void RefreshAllInteractions()
	{
		if (GameState.Map == null)
		{
			return;
		}
		foreach (InteractionController ic in this.FixtureControllers)
		{
			EntityPersistentData data;
			if (!GameState.Map.Fixtures.TryGetValue(ic.name, out data) || data.EntityTemplateId != ic.EntityTemplateId)
			{
				ic.name += " (gone)";
				Destroy(ic.gameObject);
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
			if (fixture.Fixture != null)
			{
				go.transform.position = this.GetTilePosition(fixture.Fixture.XPos, fixture.Fixture.YPos);
			}
			InteractionController ic = go.GetComponent<InteractionController>();
			if (ic == null)
			{
				go.AddComponent<InteractionController>().Init(fixture, GameState.IsViewingAnotherPlayer);
			}
			else
			{
				ic.RefreshChildInteractions();
			}
		}
	}

	public void SelectFixture(InteractionController fixture)
	{
		this.DeselectActiveFixture();
		this.activeFixture = fixture;
		fixture.Select();
	}

	public void DeselectActiveFixture()
	{
		if (this.activeFixture != null)
		{
			this.activeFixture.Deselect();
			this.activeFixture = null;
		}
	}

	/// <summary>
	/// Placement of a building bought from the build shop: it stands on the first free spot of its
	/// size (tiles scanned row by row from the town's corner) under Placement, whose buttons move it
	/// to the next free spot left, right, up or down, pay for it there (Confirm: placed, the HUD
	/// shows the cost paid) or drop it (Cancel: nothing paid).
	/// </summary>
	public void EnableBuyPlacementState(string entityTemplateId)
	{
		this.CancelPlacement();
		this.placingTemplateId = entityTemplateId;
		int n = 0;
		while (n < 40 * 40 - 1 && !this.IsSpotFree(n % 40, n / 40))
		{
			n++;
		}
		this.placeX = n % 40;
		this.placeY = n / 40;
		this.Placement = NGUITools.AddChild(this.gameObject);
		this.Placement.name = "Placement";
		this.placementLabel = NGUITools.AddChild(this.Placement).AddComponent<UILabel>();
		this.placementLabel.name = "Tile";
		this.AddPlacementButton("Left", () => this.MovePlacement(-1, 0));
		this.AddPlacementButton("Right", () => this.MovePlacement(1, 0));
		this.AddPlacementButton("Up", () => this.MovePlacement(0, 1));
		this.AddPlacementButton("Down", () => this.MovePlacement(0, -1));
		this.AddPlacementButton("Confirm", this.ConfirmPlacement);
		this.AddPlacementButton("Cancel", this.CancelPlacement);
		this.MovePlacement(0, 0);
	}

	private void AddPlacementButton(string name, EventDelegate.Callback call)
	{
		UIButton button = NGUITools.AddChild(this.Placement).AddComponent<UIButton>();
		button.name = name;
		button.onClick.Add(new EventDelegate(call));
	}

	// The building's whole size is inside the town and on free tiles at (x, y).
	private bool IsSpotFree(int x, int y)
	{
		FixtureComponent size = ServiceLocator.EntityTemplates.getEntityTemplateByName(this.placingTemplateId).GetComponent<FixtureComponent>();
		int xSize = Mathf.Max(1, size.XSize), ySize = Mathf.Max(1, size.YSize);
		bool free = x >= 0 && y >= 0 && x + xSize <= 40 && y + ySize <= 40;
		for (int i = 0; free && i < xSize * ySize; i++)
		{
			free = !GameState.Map.IsTileOccupied(x + i % xSize, y + i / xSize);
		}
		return free;
	}

	// To the next free spot that way (none: it stays).
	private void MovePlacement(int dx, int dy)
	{
		for (int x = this.placeX + dx, y = this.placeY + dy; (dx != 0 || dy != 0) && x >= 0 && y >= 0 && x < 40 && y < 40; x += dx, y += dy)
		{
			if (this.IsSpotFree(x, y))
			{
				this.placeX = x;
				this.placeY = y;
				break;
			}
		}
		this.placementLabel.text = JB.Loc(this.placingTemplateId + "_title", "Buildings") + " (" + this.placeX + ", " + this.placeY + ")";
	}

	public void ConfirmPlacement()
	{
		GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(this.placingTemplateId);
		EntityPersistentData data = ServiceLocator.ShopManager.PurchaseBuilding(this.placingTemplateId, this.placeX, this.placeY);
		if (data != null)
		{
			this.LoadFixture(template.GetComponent<FixtureComponent>(), template.GetComponent<AssetComponent>(), data, true, false, true);
			MapScene.SyncTownHUD();
		}
		this.CancelPlacement();
	}

	public void CancelPlacement()
	{
		if (this.Placement != null)
		{
			Destroy(this.Placement);
			this.Placement = null;
		}
	}

	public GameObject GetFixtureByPosition(int xPos, int yPos)
	{
		foreach (InteractionController ic in this.FixtureControllers)
		{
			EntityPersistentData data = ic.Data;
			if (data != null && data.Fixture != null && data.Fixture.XPos == xPos && data.Fixture.YPos == yPos)
			{
				return ic.gameObject;
			}
		}
		return null;
	}

	public Vector3 GetTilePosition(float x, float y)
	{
		return this.FixtureContainer.transform.position + new Vector3((x - y) * this.tileWidth / 2f, (x + y) * this.tileWidth / 4f, 0f);
	}

	/// <summary>
	/// The tile under a world position (the inverse of GetTilePosition, rounded down).
	/// </summary>
	public void GetTileFracAtPosition(Vector3 position, out int x, out int y)
	{
		Vector3 local = position - this.FixtureContainer.transform.position;
		float across = local.x / (this.tileWidth / 2f);
		float up = local.y / (this.tileWidth / 4f);
		x = Mathf.FloorToInt((up + across) / 2f);
		y = Mathf.FloorToInt((up - across) / 2f);
	}

	/// <summary>
	/// Finishes now, for its gems, the upgrade that a rush costs least for.
	/// </summary>
	public void RushUpgrade()
	{
		EntityPersistentData fixture = RushUtil.GetCheapestRushBuilding();
		Transform go = fixture != null ? this.FixtureContainer.transform.Find(fixture.EntityId) : null;
		if (go != null)
		{
			int cost = RushUtil.GetRushCost(fixture);
			GameState.Player.GrantResource("e_resource_premium", -cost);
			go.GetComponent<UpgradeInteraction>().CompleteUpgrade(cost);
		}
	}

	/// <summary>
	/// Brings the town HUD up to date with the player's state, when it is there.
	/// </summary>
	public static void SyncTownHUD()
	{
		if (ServiceLocator.UIManager.TownHUD != null)
		{
			ServiceLocator.UIManager.TownHUD.SyncHUD(true);
		}
	}

	public void EnableAllInteractions()
	{
		this.EnableAllTouchInteractions();
		this.RefreshAllInteractions();
	}

	public void EnableAllTouchInteractions()
	{
		this.SetAllInteractive(true);
	}

	public void DisableAllTouchInteractions()
	{
		this.SetAllInteractive(false);
	}

	private void SetAllInteractive(bool enable)
	{
		foreach (InteractionController ic in this.FixtureControllers)
		{
			ic.SetInteractive(enable);
		}
	}

	/// <summary>
	/// Dims the map under whatever is drawn above depth (a fight's top layer).
	/// </summary>
	public void ShowOverlay(int depth)
	{
		if (this.overlay == null)
		{
			this.overlay = NGUITools.AddChild(this.gameObject);
			this.overlay.name = "Overlay";
			UISprite mask = this.overlay.AddComponent<UISprite>();
			mask.spriteName = "black";
			mask.alpha = 0.5f;
		}
		this.overlay.GetComponent<UISprite>().depth = depth - 1;
	}

	public void RemoveOverlay()
	{
		if (this.overlay != null)
		{
			Destroy(this.overlay);
			this.overlay = null;
		}
	}
}
