// THROWAWAY PLACEHOLDERS for other areas' classes/members (town2, shop2, guild2). NOT for merge.
using System;
using System.Collections.Generic;
using UnityEngine;
public class OutOfResourcePopupBehavior : PopupBehavior {}
public class QuestDetailsPopup : PopupBehavior { public void Init(string k = null) {} }
public class MapTerrain { public object GuideLayerTileMap; public void ToggleGuideLayer(bool b) {} }
public static class ScratchExt
{
	extension(UIManager m)
	{
		public TownHUD TownHUD => null;
		public OutOfResourcePopupBehavior ShowOutOfResource(object a, string b, string c, object d, string e, object f = null, bool g = true) => null;
	}
	extension(QuestManager m)
	{
		public void HandleHeroRequirementHook(string a, List<string> b, int c) {}
		public List<string> HandleRequirementHook(string a, string b, int c) => new List<string>();
		public bool IsQuestRepeat(string q) => false;
		public bool IsQuestComplete(string q) => false;
		public void CompleteQuest(string id, bool a, bool b) {}
	}
}
public class PvpLeaderboardPopup : PopupBehavior { public void Setup() {} }
public class LTODetailsPopup : PopupBehavior { public void Setup(object o) {} }
namespace Valteren.UI.View { public class BuildPopup : PopupBehavior { public void Setup(object o) {} } }
public static class ScratchExt3
{
	extension(QuestManager m) { public int NumberOfAvailableQuests => 0; public bool HasQuestInProgress() => false; public bool HasQuestComplete() => false; public double GetTimeTilNextComplete() => 0; public float GetNextCompletePercentDone() => 0; public List<string> GetAvailableQuests() => new List<string>(); }
}
