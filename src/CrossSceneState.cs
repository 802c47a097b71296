using System.Collections.Generic;

/// <summary>
/// Values one scene leaves for the next (GameState.CrossSceneState), by name.
/// </summary>
public class CrossSceneState
{
	public Dictionary<string, object> Values = new Dictionary<string, object>();
}
