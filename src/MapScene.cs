using UnityEngine;

/// <summary>
/// The scene that shows a town's map: one object a building of GameState.Map under
/// FixtureContainer, named by its entity id, labelled with its name and placed on its tile.
/// Tiles are diamonds tileWidth wide and half as high, tile (0, 0) at the container's origin.
/// </summary>
public class MapScene : BaseScene
{
	public const string NAME = "MapScene";

	public GameObject FixtureContainer;
	[System.NonSerialized] public GameObject HUD;
	public float tileWidth = 128f;

	private GameObject overlay;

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

	// The town's map is the game state's, loaded already.
	public override void OnShow()
	{
		this.OnFinishedLoading();
	}

	public virtual void OnFinishedLoading()
	{
		ServiceLocator.SceneManager.OnSceneReady();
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
			if (fixture.Fixture != null)
			{
				go.transform.position = this.GetTilePosition(fixture.Fixture.XPos, fixture.Fixture.YPos);
			}
		}
	}

	public GameObject GetFixtureByPosition(int xPos, int yPos)
	{
		foreach (EntityPersistentData data in GameState.Map.Fixtures.Values)
		{
			if (data.Fixture != null && data.Fixture.XPos == xPos && data.Fixture.YPos == yPos)
			{
				Transform go = this.FixtureContainer.transform.Find(data.EntityId);
				return go != null ? go.gameObject : null;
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
