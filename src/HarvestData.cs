/*
 * Loads the time of the last harvest, 0 when absent, in the seconds that HarvestComponent
 * subtracts from, and keeps the owning entity's data.
 */
using System.Collections.Generic;

public class HarvestData : BaseComponentPersistentData
{
    public double LastHarvestTime;

    public HarvestData()
    {
    }

    public override void LoadPersistentData(Dictionary<string, object> componentData, EntityPersistentData bag)
    {
        this.LastHarvestTime = DictionaryExtensions.SafeGetDouble(componentData, "LastHarvestTime", 0.0);
        this.Data = bag;
    }
}
