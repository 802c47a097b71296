/*
 * Holds upgrade configuration for an entity template: target template, cost, time, requirements
 * and unlocks loaded from config. Cancelling an upgrade refunds half of the coin and
 * upgrade-material amounts consumed under "Upgrade".
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradeComponent : BaseComponent
{
    public string UpgradeEntityTemplateId;
    public string UpgradeResource;
    public int UpgradeCost;
    public double UpgradeTime;
    public bool AutoUpgrade;
    public bool Cancellable;
    public List<Unlockable> Unlocks;
    public RequirementCollection UpgradeRequirements;

    public UpgradeComponent()
    {
     
    }

    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {    
        UpgradeRequirements = new RequirementCollection();
        if (componentData.ContainsKey("UpgradeRequirements"))
        {
            UpgradeRequirements.Initialize(componentData["UpgradeRequirements"] as Dictionary<string,object>);
        }
        
        Unlocks = new List<Unlockable>();
        if (componentData.ContainsKey("Unlocks"))
        {
            List<object> unlockList = componentData["Unlocks"] as List<object>;
            foreach (var unlockItem in unlockList)
                { Unlocks.Add(Unlockable.loadFromConfig(unlockItem as Dictionary<string,object>)); }
        }

        if (!componentData.ContainsKey("Cancellable"))
        {
            Cancellable = true;
        }
        
        base.InitializeComponent(entityName, componentData);
    }

    public void CancelUpgrade(UpgradeData data)
    {
        Dictionary<string, int> consumption = UpgradeRequirements.GetConsumeAmounts("Upgrade");

        int coinRefund = 0;
        int upgradeMaterialsRefund = 0;
        if(consumption.ContainsKey("e_resource_coin"))
        {
            // The amount is halved and floored, so 75 coins consumed refunds 37, and a resource
            // missing from the consumption refunds 0.
            coinRefund = (int)Mathf.Floor(consumption["e_resource_coin"] / 2f);            
        }
        if(consumption.ContainsKey("e_resource_upgradematerials"))
        {
            upgradeMaterialsRefund = (int)Mathf.Floor(consumption["e_resource_upgradematerials"] / 2f);
        }
        // The completion time is reset to 0 before any refund is granted.
        data.UpgradeCompleteTime = 0d;
        // Both grants and both tracking events run even when a refund is 0.
        GameState.Player.GrantResource("e_resource_coin", coinRefund);
        GameState.Player.GrantResource("e_resource_upgradematerials", upgradeMaterialsRefund);
        ServiceLocator.EventManager.Track("e_resource_coin", coinRefund, "UpgradeRefund");
        ServiceLocator.EventManager.Track("e_resource_upgradematerials", upgradeMaterialsRefund, "UpgradeRefund");
    }
}
