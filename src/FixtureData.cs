/*
 * Loads a fixture's saved tile position, each coordinate defaulting to 0, and keeps a reference to
 * the owning entity's data.
 */
using System.Collections.Generic;

public class FixtureData : BaseComponentPersistentData
{
    public int XPos;
    public float XTileOffset;
    public int YPos;
    public float YTileOffset;

    public FixtureData()
    {
    }

    public override void LoadPersistentData(Dictionary<string, object> componentData, EntityPersistentData bag)
    {
        this.XPos = DictionaryExtensions.SafeGetInt(componentData, "XPos", 0);
        this.YPos = DictionaryExtensions.SafeGetInt(componentData, "YPos", 0);
        this.Data = bag;
    }
}
