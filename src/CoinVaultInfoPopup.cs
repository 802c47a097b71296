/*
 * Fills a coin vault info popup with its current upgrade value, shown as coin capacity, then
 * reports the popup ready.
 */
using UnityEngine;

public class CoinVaultInfoPopup : InfoPopup
{
    public override void Init(string entityId, GameObject entityTemplate, EntityPersistentData persistentData)
    {
        base.Init(entityId, entityTemplate, persistentData);
        currentValue = TriggerComponent.GetCurrentUpgradeValueWithGameObject(entityTemplate);
        // N0 adds group separators, so 25000 shows as 25,000 in the default culture.
        Capacity.text = JB.LocWithParams("upgrade_capacity_label",
            Hash.Create("resourceName", JB.Loc("e_resource_coin", "Resources"), 
            "resourceCapacityNumber", currentValue.ToString("N0")));

        ServiceLocator.UIManager.OnPopupReady(this);
    }
}
