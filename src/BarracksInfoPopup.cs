/*
 * Fills a barracks info popup with its stored slot count and slot capacity, then tells the UI
 * manager the popup is ready.
 */
using UnityEngine;

public class BarracksInfoPopup : InfoPopup
{

    public UILabel UnlockLabel;
    public GameObject UnlockRoot;


    public override void Init(string entityId, GameObject entityTemplate, EntityPersistentData persistentData)
    {
        base.Init(entityId, entityTemplate, persistentData);
        var craft = entityTemplate.GetComponent<PvpCraftingComponent>();
        // Stored slots come from the saved entity state, but capacity comes from the template.
        currentValue = persistentData.PvpCrafting.NumSlotsStored;
        capacityValue = craft.StorageSlots;
        Capacity.text = JB.LocWithParams("max_attack_units", "Buildings", Hash.Create("number", capacityValue.ToString("N0"), "incrementText", string.Empty));

        ServiceLocator.UIManager.OnPopupReady(this);
    }
}
