using System.Collections.Generic;

/// <summary>
/// Maps a rig's logical animation names ("TownIdle", "Attack", ...) to the names in its skeleton.
/// A name the template does not map is played as it is.
/// </summary>
public class AnimationComponent : BaseComponent
{
	public Dictionary<string, string> Animations = new Dictionary<string, string>();

	public string GetAnimation(string name)
	{
		string mapped;
		if (name != null && this.Animations != null && this.Animations.TryGetValue(name, out mapped))
		{
			return mapped;
		}
		return name;
	}
}
