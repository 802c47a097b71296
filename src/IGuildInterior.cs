/*
 * Base class for the guild popup's tabs: Setup stores the owning popup in Parent, and the two
 * hooks do nothing unless a subclass overrides them.
 */
using UnityEngine;

public class IGuildInterior : MonoBehaviour {
    public GuildManagementPopup Parent;

	public virtual void Setup(GuildManagementPopup parent) {
        Parent = parent;
    }

    public virtual void OnBecameVisible() { }

    public virtual void OnGuildDataChanged() { }
}
