using UnityEngine;

/// <summary>
/// The HUD's map switch: its label names the map that a tap on it goes to (the battle map from
/// the town, the town from the battle map).
/// </summary>
public class HUDSubmenu : MonoBehaviour
{
	public UILabel Label;

	public void Refresh()
	{
		this.Label.text = JB.Loc(ServiceLocator.SceneManager.GetActiveScene() is PvpMapScene ? "submenu_town" : "submenu_battle_map");
	}
}
