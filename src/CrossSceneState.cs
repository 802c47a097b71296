/// <summary>
/// State one scene leaves for the next (GameState.CrossSceneState); nothing is carried yet.
/// </summary>
public class CrossSceneState
{
}
