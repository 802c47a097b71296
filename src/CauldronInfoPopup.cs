/*
 * Fills a cauldron info popup with its maximum efficiency rate, then reports the popup ready.
 */
using UnityEngine;


public class CauldronInfoPopup : InfoPopup
{
    public override void Init(string entityId, GameObject entityTemplate, EntityPersistentData persistentData)
    {
        base.Init(entityId, entityTemplate, persistentData);

        var cauldron = entityTemplate.GetComponent<CauldronComponent>();

        // The rate is scaled by 1000 before display, so 0.25 shows as 250.
        currentValue = cauldron.GetMaxEfficiencyRate()*1000;
        Capacity.text = JB.LocWithParams("info_efficiency_rate", Hash.Create("rate", currentValue.ToString("N0")));

        ServiceLocator.UIManager.OnPopupReady(this);
    }
}
