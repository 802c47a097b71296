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
	private GameObject overlay;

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
		this.OnFinishedLoading();
	}

	public virtual void OnFinishedLoading()
	{
		ServiceLocator.SceneManager.OnSceneReady();
	}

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
	/// Finishes now the upgrade that a rush costs least for (its gems are paid by the caller).
	/// </summary>
	public void RushUpgrade()
	{
		EntityPersistentData fixture = RushUtil.GetCheapestRushBuilding();
		Transform go = fixture != null ? this.FixtureContainer.transform.Find(fixture.EntityId) : null;
		if (go != null)
		{
			go.GetComponent<UpgradeInteraction>().CompleteUpgrade();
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
