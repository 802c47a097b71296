// THROWAWAY PLACEHOLDERS for other areas' classes (shop2, guild2). NOT for merge.
public class PvpLeaderboardPopup : PopupBehavior { public void Setup() {} }
namespace Valteren.UI.View { public class BuildPopup : PopupBehavior { public void Setup(object o) {} } }
