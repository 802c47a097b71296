using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Global game state. This holds all of the state of the game and is accessible
/// from anywhere using GameState.foo.foo
/// </summary>
public class GameState {

	/// <summary>
	/// The event fired when the game state is loaded
	/// </summary>
	public static GameStateLoaded OnStateLoaded;

	/// <summary>
	/// The time since the last interaction was communicated. Used to tell the server
	/// that the player is still connected.
	/// </summary>
	public static float LastInteractionTime = 0;


	/// <summary>
	/// Tells if the friend data model is behind by a timestamp
	/// </summary>
	public static bool FriendsDirtyBit = false;

    /// <summary>
    /// Get the outstanding MOTDs based upon any action from previous session
    /// </summary>
    public static int NumberOfOutstandingMOTDs = 0;

    /// <summary>
    /// For asynchronous PVP failure messages
    /// </summary>
    public static bool FailedPVP = false;

    /// <summary>
    /// Tracks if we should show the shields or not
    /// </summary>
    public static bool SuspendShieldDisplay = false;

	/// <summary>
	/// The user account info
	/// </summary>
	public static Authentication Authentication = new Authentication();

	/// <summary>
	/// The social network user profile loaded. This is a copy of for
	/// the local player and is really only used to generate the UUID and profile image.
	/// The data can get a bit stale.
	/// </summary>
	public static SocialNetworkUser UserProfile;

	/// <summary>
	/// The current session Id
	/// </summary>
	public static string SessionId;

	/// <summary>
	/// The current player. This object shouldn not be modified locally, it is overwritten with
	/// each server response. It should be treated as READ_ONLY
	/// </summary>
	public static Player Player;
	public static Map Map;
	public static Map PlayerMap;

	public static Map ViewMap;
    public static Player ViewPlayer;
    public static int ViewRank;
	public static bool IsViewingAnotherPlayer = false;

	public static bool DidSoftRefresh = false;

	public static bool IsRestarting = false;

	public static Session Session = new Session();
	public static CrossSceneState CrossSceneState = new CrossSceneState();
	public static AlphaState Alpha = new AlphaState();
	public static Dictionary<string, object> MOTDV2Matrix;

	public static float SessionStartTime = 0;

	/// <summary>
	/// Clears the state
	/// </summary>
	public static void Clear() {
		// Only the player is cleared; the maps, view state and session objects keep their values.
		Player = null;
	}

	/// <summary>
	/// Records the interaction time on every call, but refreshes map interactions at most once
	/// between idles unless a hard refresh is asked for.
	/// </summary>
	public static void UpdateInteractive(bool hardRefresh = false) {
		LastInteractionTime = Time.realtimeSinceStartup;
		
		// Does nothing except update the time when the active scene is not a MapScene.
		if(hardRefresh || !DidSoftRefresh) {
			if(ServiceLocator.SceneManager != null) {
				MapScene map = ServiceLocator.SceneManager.GetActiveScene() as MapScene;
				if(map != null) {
					// A hard refresh does not set the flag, so a later soft refresh will still
					// run.
					if(!hardRefresh) {
						DidSoftRefresh = true;
					}
					map.RefreshAllInteractions();
				}
			}
		}
	}
	
	/// <summary>
	/// Re-arms the one soft refresh that UpdateInteractive allows.
	/// </summary>
	public static void OnIdle() {
		DidSoftRefresh = false;
	}
	
}
