// THROWAWAY PLACEHOLDERS for other areas' classes/members (town2, shop2, guild2). NOT for merge.
using UnityEngine;
public class OutOfResourcePopupBehavior : PopupBehavior {}
public class MapTerrain { public object GuideLayerTileMap; public void ToggleGuideLayer(bool b) {} }
public static class ScratchExt
{
	extension(UIManager m)
	{
		public TownHUD TownHUD => UnityEngine.Object.FindObjectOfType<TownHUD>();
		public OutOfResourcePopupBehavior ShowOutOfResource(object a, string b, string c, object d, string e, object f = null, bool g = true) => null;
	}
}
public class PvpLeaderboardPopup : PopupBehavior { public void Setup() {} }
namespace Valteren.UI.View { public class BuildPopup : PopupBehavior { public void Setup(object o) {} } }
