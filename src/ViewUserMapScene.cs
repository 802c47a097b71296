using UnityEngine;

/// <summary>
/// Another player's town, as ViewUserTransaction loaded it (GameState.ViewPlayer and ViewMap): its
/// buildings, looked at only, under the ViewPlayerHUD in place of the town HUD. The HUD's home
/// button shows MapScene again, which hides this scene and gives the player's own map back.
/// </summary>
public class ViewUserMapScene : MapScene
{
	public new const string NAME = "ViewUserMapScene";

	public override void OnSceneIsAboutToBeShown()
	{
		GameState.Map = GameState.ViewMap;
		foreach (InteractionController ic in this.FixtureControllers)
		{
			DestroyImmediate(ic.gameObject);
		}
		base.OnSceneIsAboutToBeShown();
	}

	public override void OnShow()
	{
		ServiceLocator.UIManager.TownHUD.HideHud(true);
		this.HUD = ServiceLocator.ResourceCache.FetchPrefabFromDisk("ViewPlayerHUD");
		ServiceLocator.UIManager.UIRoot.AddChild(this.HUD);
		this.HUD.GetComponent<ViewPlayerHUD>().Setup(GameState.ViewPlayer, GameState.ViewMap, GameState.ViewRank);
		this.Rigs = new MapRigsManager(this, GameState.ViewMap, GameState.ViewPlayer, true);
		this.Rigs.RefreshHeroes();
		this.OnFinishedLoading();
	}

	public override void OnHide()
	{
		Destroy(this.HUD);
		this.Rigs.Clear();
		GameState.Map = GameState.PlayerMap;
		GameState.IsViewingAnotherPlayer = false;
		ServiceLocator.UIManager.TownHUD.ShowHud();
		base.OnHide();
	}
}
