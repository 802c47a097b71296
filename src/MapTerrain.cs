using UnityEngine;

/// <summary>
/// A map's terrain: the guide layer, a tile map drawn over the ground (MapScene.RebuildLayer
/// fills it) and hidden until toggled on.
/// </summary>
public class MapTerrain
{
	public GameObject GuideLayerTileMap;

	public MapTerrain(GameObject map)
	{
		this.GuideLayerTileMap = NGUITools.AddChild(map);
		this.GuideLayerTileMap.name = "GuideLayer";
		this.GuideLayerTileMap.SetActive(false);
	}

	public void ToggleGuideLayer(bool show)
	{
		this.GuideLayerTileMap.SetActive(show);
	}
}
