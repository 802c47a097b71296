// THROWAWAY PLACEHOLDER for the guild area's class (guild2). NOT for merge.
public class PvpLeaderboardPopup : PopupBehavior { public void Setup() {} }
