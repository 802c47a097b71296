using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This component signifies that an entity is runnable via the shop controller that lives on the ship (or elsewhere).  Entities, in order to be
/// shoppable via the shop controller, should have this component.  (Add it to their ComponentOrder list!).
/// </summary>
public class ShopComponent : BaseComponent
{

    public double ProcessTime;              // How long it takes for the shop's component to process and complete its billing for the respective entity.  
    public int RequiredSlots;                // The amount of Shop Slots this shop item occupies while it takes up this shop.  
    public int FreeItemProcessTime;
    public RequirementCollection ShopRequirements;   // The account level requirements needed to show this item on the shop, regardless of whether or not premuim currency is avaliable

    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {
        ShopRequirements = new RequirementCollection();

        if (componentData.ContainsKey("ShopRequirements"))
        {
            ShopRequirements.Initialize(componentData["ShopRequirements"] as Dictionary<string, object>);
        }
        base.InitializeComponent(entityName, componentData);
    }
}
