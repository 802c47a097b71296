using UnityEngine;
public class HeroChiclet : MonoBehaviour {}
public class QuestHeroSelectItem : MonoBehaviour {}
public class QuestHeroSelectPopup : PopupBehavior {}
public interface IHeroSelectInterface {}
public enum HeroSelectIconType { None }
public class TownHUD : MonoBehaviour {}
public class OutOfResourcePopupBehavior : PopupBehavior {}
public class InteractionController : MonoBehaviour {}
public class MapTerrain { public object GuideLayerTileMap; public void ToggleGuideLayer(bool b) {} }
