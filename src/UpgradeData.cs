/*
 * Holds an upgrade level and an upgrade end time loaded from persisted component data, and reports
 * whether an upgrade is still running.
 */
using System.Collections.Generic;

public class UpgradeData : BaseComponentPersistentData
{
    public int UpgradeLevel;
    public double UpgradeCompleteTime;

    public UpgradeData() {}

    public bool IsUpgrading()
    {
        // UpgradeCompleteTime is in seconds while server time is in milliseconds, hence the
        // division. A complete time of 0, the load default, reads as not upgrading.
        return (ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0) < UpgradeCompleteTime;
    }

    public override void LoadPersistentData(Dictionary<string, object> componentData, EntityPersistentData bag)
    {
        UpgradeLevel = componentData.SafeGetInt("UpgradeLevel", 0);
        UpgradeCompleteTime = componentData.SafeGetDouble("UpgradeCompleteTime", 0);
        Data = bag;
    }
}
