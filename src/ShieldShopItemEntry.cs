/*
 * Sells a shield. Purchases go through the base flow only when the buy button is enabled.
 * OnPurchaseConfirmed takes the shield amount from the template's "GrantShield" trigger and logs
 * one purchase stat for each consumed "Purchase" resource. It calls ShopManager.PurchaseShield,
 * then closes the shop. A confirmation flyup, the HUD resume and a pulse of the shield icon run
 * 0.15 s after the shop cleans up.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShieldShopItemEntry : SimpleCooldownShopItemEntry 
{
    public override void OnStartPurchase(bool skipConfirm = false)
    {
        // A disabled buy button means no shield can be bought now, so an error flyup is shown
        // instead of starting the purchase.
        if (this.BuyButton.isEnabled)
        {
            base.OnStartPurchase();
        }
        else
        {
            ServiceLocator.UIManager.ShowFlyupText( JB.Loc("shop_shield_not_available"), FlyupTextBehavior.ERROR, "FlyupText");
        }
    }

    public override void OnPurchaseConfirmed()
    {
        ServiceLocator.UIManager.TownHUD.Pause();
        ServiceLocator.Stats.Count("ui", "shop_start", entityId);

        TriggerData trigger = GetShieldGrant();
        // The trigger's ActionQuantity is the shield amount passed to the shop manager.
        double amount = trigger.ActionQuantity;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // The "Purchase" consume amounts may be null. Otherwise each resource and amount is logged
        // as its own purchase stat.
        Dictionary<string, int> consumes = sc.ShopRequirements.GetConsumeAmounts("Purchase", parameters);
        if (null != consumes)
        {
            foreach (var entry in consumes)
            {
                ServiceLocator.Stats.Purchase(entityId, entry.Key, entry.Value);
            }
        }
        
        ServiceLocator.ShopManager.PurchaseShield(entityId, amount);

        shop.OnCleanup = delegate()
        {
            // Allow purchase animation to run before popping up flyup
            MonoBehaviorExtensions.SetTimeout(ServiceLocator.CoroutineEngine, 0.15f, delegate()
            {
                ServiceLocator.UIManager.ShowFlyupText(JB.LocWithParams("shop_shield_after_purchase", Hash.Create("item", JB.Loc(entityId + "_title"))),FlyupTextBehavior.DEFAULT, "FlyupText");
                ServiceLocator.UIManager.TownHUD.Resume();
                ServiceLocator.UIManager.TownHUD.SyncHUD();
                TweenUtil.Pulse(ServiceLocator.UIManager.TownHUD.ShieldRootGO, 1.2f, 0.25f, 0f);
                ServiceLocator.SoundManager.PlayClip("UI_xp_bar_fill_01");
            });
        };
        
        shop.Close();
    }

    /// <summary>
    /// Returns the first "OnSuccess" trigger whose ActionType is "GrantShield", or null if there is
    /// none.
    /// </summary>
    public TriggerData GetShieldGrant()
    {
        GameObject ent = ServiceLocator.EntityTemplates.getEntityTemplateByName(this.entityId);
        TriggerData[] triggers = ent.GetComponent<TriggerComponent>().GetTriggersByKey("OnSuccess");
        foreach (TriggerData data in triggers)
        {
            if (data.ActionType == "GrantShield")
            {
                return data;
            }
        }

        return null;
    }
}
