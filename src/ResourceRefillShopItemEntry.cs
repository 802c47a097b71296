/*
 * Sells a gem-priced top-up of one resource, such as coin or upgrade materials. InitUI reads the
 * template's "GrantRefill" trigger to find the resource and how much of its cap to grant. It
 * prices that amount in gems and picks the matching particle effect. The entry shows its default
 * state when anything can be added and its locked state when the resource is full. OnStartPurchase
 * leads to a confirm popup, an out-of-resource popup or straight to OnPurchaseConfirmed, which
 * hands the refill to the shop manager and closes the shop. All later steps read resourceName,
 * refillAmount and refillCost as InitUI set them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResourceRefillShopItemEntry : SimpleShopItemEntry
{
    public UILabel BuyButtonLockedLabel;
    
    public UIParticleSystem GoldFx;
    public UIParticleSystem ArchonFx;
    
    protected string resourceName;
    protected int refillAmount;
    protected int refillCost;
    
    /// <summary>
    /// The three fields are computed before base.InitUI, and the cost depends on refillAmount, so
    /// the order of the first three lines matters. Both effects are switched off first, so
    /// SetDefaultState can turn back on only the one chosen here. For any other resource ParticleFx
    /// keeps its previous value.
    /// </summary>
    protected override void InitUI()
    {
        resourceName = this.GetResourceName();
        this.refillAmount = this.GetRefillAmount();
        refillCost = ServiceLocator.PremiumCurrencyManager.GetGemCostForResource(resourceName, refillAmount, false, false);
        GoldFx.gameObject.SetActive(false);
        ArchonFx.gameObject.SetActive(false);
        if (resourceName == "e_resource_coin")
        {
            ParticleFx = GoldFx;
        }
        else if (resourceName == "e_resource_upgradematerials")
        {
            ParticleFx = ArchonFx;
        }
        
        base.InitUI();

        // Zero means nothing can be added. For example, with a cap of 1000 and a current value of
        // 1000, GetRefillAmount returns 0 and the entry shows as locked. It also returns 0 when
        // the template has no usable GrantRefill trigger.
        if (this.refillAmount > 0)
        {
            this.UIState = SHOP_ITEM_DEFAULT_STATE;
        }
        else
        {
            this.UIState = SHOP_ITEM_LOCKED_STATE;
        }

        this.SetVisualState(this.UIState);
    }

    /// <summary>
    /// Shows the price widgets and hides the "full" label. It writes the gem cost and a
    /// "shop_get_desc" text built from the formatted refill amount, then unlocks the entry and its
    /// children.
    /// </summary>
    protected override void SetDefaultState()
    {
        if (this.BuyButtonLockedLabel != null) { this.BuyButtonLockedLabel.gameObject.SetActive(false); }
        if (this.ItemDescription != null) { this.ItemDescription.gameObject.SetActive(true); }
        if (this.BuyButtonIcon != null) { this.BuyButtonIcon.gameObject.SetActive(true); }
        if (this.ItemPrice != null) { this.ItemPrice.gameObject.SetActive(true); }
        if (this.ParticleFx != null) { this.ParticleFx.gameObject.SetActive(true); }

        if (this.ItemPrice != null)
            this.ItemPrice.text = this.refillCost.ToString();

        if (ItemDescription != null)
            ItemDescription.text = JB.LocWithParams("shop_get_desc", Hash.Create("item", resourceName.FormatResourceAmount(this.refillAmount)));

        UnLockItemsAndChildren(gameObject);
    }

    /// <summary>
    /// Runs the base locked handling first, then hides every purchase widget. In their place it
    /// shows the "&lt;resource&gt;_full" message from the "Resources" table.
    /// </summary>
    protected override void SetLockedState()
    {
        base.SetLockedState();
        if (this.ItemDescription != null) { this.ItemDescription.gameObject.SetActive(false); }
        if (this.BuyButtonIcon != null) { this.BuyButtonIcon.gameObject.SetActive(false); }
        if (this.ItemPrice != null) { this.ItemPrice.gameObject.SetActive(false); }
        if (this.ErrorTimerTxt != null) { this.ErrorTimerTxt.gameObject.SetActive(false); }
        if (this.ParticleFx != null) { this.ParticleFx.gameObject.SetActive(false); }
        if (this.BuyButtonLockedLabel != null) { this.BuyButtonLockedLabel.gameObject.SetActive(true); }
        
        if (this.BuyButtonLockedLabel != null)
            this.BuyButtonLockedLabel.text = JB.Loc(resourceName + "_full", "Resources"); 
    }

    public override void OnStartPurchase(bool skipConfirm = false)
    {
        // A disabled buy button is taken to mean the resource is full, and the same "_full" text
        // is shown as an error flyup.
        if (this.BuyButton.isEnabled)
        {
            result = null;
            if (this.CanPurchase()) 
            {
                // Confirmation is shown only when the caller did not ask to skip it and the gem
                // cost is above the tuning threshold.
                if (!skipConfirm && IsConfirmRequired())
                {
                    ShowConfirmPopup();
                }
                else
                {
                    OnPurchaseConfirmed();
                }

            } 
            else 
            {
                ShowOutOfResourcePopup();
            }
        }
        else
        {
            ServiceLocator.UIManager.ShowFlyupText(JB.Loc(resourceName + "_full", "Resources"), FlyupTextBehavior.ERROR, "FlyupText");
        }
    }
    
    public override void ShowOutOfResourcePopup()
    {
        // The refill is priced in gems, not by the template's "Purchase" set: short of gems.
        Dictionary<string, int> shortage = new Dictionary<string, int> { { "e_resource_premium", refillCost - (int)GameState.Player.GetResourceValue("e_resource_premium") } };
        // The shortage is the gem cost minus the current gem balance. For example, a cost of 120
        // with 50 gems gives 70. The entry and the method name "OnPurchaseConfirmed" are passed
        // along as the callback target.
        ServiceLocator.UIManager.ShowOutOfResource(shortage, "shop", entityId, this, "OnPurchaseConfirmed");
    }

    public override void ShowConfirmPopup()
    {
        string titleText = JB.Loc(this.entityId + "_confirm_title");
        string messageText = JB.LocWithParams("shop_confirm_body", Hash.Create("item", resourceName.FormatResourceAmount(this.refillAmount)));
        EventDelegate confirmDelegate = new EventDelegate { target = this, methodName = "OnPurchaseConfirmed" };
        OneButtonPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<OneButtonPopup>("DefaultPopup", true, false);
        // The cost is formatted with "N0", so 1500 shows with a group separator, such as "1,500"
        // in English cultures.
        popup.SetupBuy(titleText, messageText, refillCost.ToString("N0"), confirmDelegate);
    }

    /// <summary>
    /// Pauses the town HUD and records the start and the gem spend as stats. It hands the purchase
    /// to the shop manager using the amount and cost fixed at InitUI. The resource flyup and the
    /// HUD resume and sync go into shop.OnCleanup, delayed by 0.15 s. OnCleanup is set before Close
    /// so it is in place when the shop cleans up.
    /// </summary>
    public override void OnPurchaseConfirmed()
    {
        ServiceLocator.UIManager.TownHUD.Pause();
        ServiceLocator.Stats.Count("ui", "shop_start", entityId);
        ServiceLocator.Stats.Purchase(entityId, "e_resource_premium", refillCost, 1);
        ServiceLocator.ShopManager.PurchaseResourceRefill(entityId, resourceName, this.refillAmount, refillCost);
        
        shop.OnCleanup = delegate()
        {
            // Allow purchase animation to run before popping up flyup
            MonoBehaviorExtensions.SetTimeout(ServiceLocator.CoroutineEngine, 0.15f, delegate()
            {
                ServiceLocator.UIManager.ShowResourceFlyup(resourceName, this.refillAmount);
                ServiceLocator.UIManager.TownHUD.Resume();
                ServiceLocator.UIManager.TownHUD.SyncHUD();
            });
        };
        
        shop.Close();
    }

    /// <summary>
    /// Returns the first "OnSuccess" trigger whose ActionType is "GrantRefill", or null if there is
    /// none.
    /// </summary>
    public TriggerData GetRefillGrant()
    {
        GameObject ent = ServiceLocator.EntityTemplates.getEntityTemplateByName(this.entityId);
        TriggerData[] triggers = ent.GetComponent<TriggerComponent>().GetTriggersByKey("OnSuccess");
        foreach (TriggerData data in triggers)
        {
            if (data.ActionType == "GrantRefill")
            {
                return data;
            }
        }

        return null;
    }

    /// <summary>
    /// "RefillAmount" is a fraction of the resource's maximum. The result is the smaller of that
    /// fraction of the cap and the room left below the cap, each truncated to int. Example: 0.5 of
    /// a 1000 cap with 800 held gives raw 500 and addAmount 200, so 200 is returned.
    /// </summary>
    public int GetRefillAmount()
    {
        TriggerData refill = GetRefillGrant();
        Dictionary<string, object> args = refill != null ? refill.Params : null;

        if (refill != null && args.ContainsKey("EntityTemplateId") && args.ContainsKey("RefillAmount"))
        {
            double percent = Convert.ToDouble(args["RefillAmount"]);
            string refillTemplate = args["EntityTemplateId"].ToString();
            double cap = GameState.Player.GetMaxValue(refillTemplate);
            int raw = (Int32)(percent * cap);
            int addAmount = (Int32)(cap - GameState.Player.GetResourceValue(refillTemplate));

            if (addAmount < raw)
                return addAmount;

            return raw;
        }

        return 0;
    }

    /// <summary>
    /// Uses the same "EntityTemplateId" parameter that GetRefillAmount reads the cap and current
    /// value from.
    /// </summary>
    public string GetResourceName()
    {
        TriggerData refill = GetRefillGrant();
        return refill.Params.SafeGetString("EntityTemplateId");
    }

    public bool CanPurchase()
    {
        // A balance exactly equal to the cost counts as affordable.
        return GameState.Player.GetResourceValue("e_resource_premium") >= this.refillCost;
    }
    
    protected override bool IsConfirmRequired()
    {
        // The comparison is strict, so a cost equal to ShopConfirmAmount skips the confirm popup.
        return this.refillCost > MasterTuningComponent.Instance.ShopConfirmAmount;
    }
}
