/*
 * Offers to buy missing resources with "e_resource_premium". Init handles one resource, and
 * InitMultiple shows up to two positive deltas, optionally adding the cost of rushing the cheapest
 * building. Both fill the labels, total the gem cost and log an "oor_prompt" stat. The purchase
 * goes from OnPurchaseStart to OnPurchaseConfirmed, which rechecks capacity and balance through
 * PreflightPurchase, spends gems per resource, records stats, queues a transaction per resource
 * and runs the success delegate. Close logs a cancel if nothing was bought and runs the fail
 * delegate; the purchase paths call base.Close and skip both.
 */
using UnityEngine;
using System.Collections.Generic;

public class OutOfResourcePopupBehavior : PopupBehavior
{
    private const int SOLO_X_ROOT = -35;

    public UILabel HeaderLabel;
    public UILabel BodyLabel;
    public UILabel CostLabel;
    public GameObject[] ResourceDeltaIconRoots;
    public UILabel[] ResourceDeltaLabels;
  
    protected EventDelegate SuccessDelegate;
    protected EventDelegate FailDelegate;
    /// <summary>
    /// Called once for each bought resource, but only when the success delegate is not an upgrade's
    /// "StartUpgrade".
    /// </summary>
    public DiamondSpendRecorder SpendCallback;

    /// <summary>
    /// Maps a resource name to the amount needed. Only entries with positive amounts are shown,
    /// priced or bought.
    /// </summary>
    protected Dictionary<string, int> Deltas = new Dictionary<string, int>();
    protected bool WithBuilder;
    protected string Source = string.Empty;
    protected string SourceId = string.Empty;
    protected int GemCost;
    /// <summary>
    /// Set once any resource has been bought; it stops Close from logging "oor_cancel".
    /// </summary>
    protected bool DidPurchase;
    
    public void Init(string resourceName, int requiredQuantity, string source, string sourceId, EventDelegate successDel, EventDelegate failDel)
    {
        SuccessDelegate = successDel;
        FailDelegate = failDel;

        // Stored so the purchase path can price and grant this same resource later.
        Deltas[resourceName] = requiredQuantity;

        int gemCost = ServiceLocator.PremiumCurrencyManager.GetGemCostForResource(resourceName, requiredQuantity, false);
        CostLabel.text = gemCost.ToString("N0");
        GemCost = gemCost;
        Source = source;
        SourceId = sourceId;

        // The resource name is localized from the "Resources" table and inserted into both texts.
        HeaderLabel.text = JB.LocWithParams("oor_header", "Resources", Hash.Create("resourceName", JB.Loc(resourceName, "Resources")));
        BodyLabel.text = JB.LocWithParams("oor_body", "Resources", Hash.Create("resourceName", JB.Loc(resourceName, "Resources")));

        ResourceDeltaLabels[0].text = requiredQuantity.ToString("N0");
        CenterSingleResource();

        ServiceLocator.Stats.Count("ui", "oor_prompt", Source, SourceId, gemCost.ToString());

        ServiceLocator.UIManager.OnPopupReady(this);
    }

    /// <summary>
    /// Keeps the caller's dictionary itself, not a copy. Non-positive amounts are skipped without
    /// taking a slot, and the loop stops once two slots are filled, in dictionary enumeration
    /// order. For example, {wood:500, stone:0, gold:200} puts wood in slot 0 and gold in slot 1.
    /// </summary>
    public virtual void InitMultiple(Dictionary<string, int> deltas, string source, string sourceId, EventDelegate successDel, EventDelegate failDel, bool withBuilder = false)
    {
        Deltas = deltas;
        SuccessDelegate = successDel;
        FailDelegate = failDel;
        WithBuilder = withBuilder;

        int stepThruResources = 0;
        int gemCost = 0;

        List<string> resourceList = new List<string>();

        foreach (string resource in Deltas.Keys)
        {
            int resourceAmount = Deltas[resource];

            if (resourceAmount <= 0)
            {
                continue;
            }

            resourceList.Add(resource);

            ResourceDeltaLabels[stepThruResources].text = resourceAmount.ToString("N0");
            ResourceDeltaIconRoots[stepThruResources].SetActive(true);

            gemCost += ServiceLocator.PremiumCurrencyManager.GetGemCostForResource(resource, resourceAmount, false);

            GameObject resTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(resource);
            AssetComponent asset = resTemplate.GetComponent<AssetComponent>();
            if (asset != null)
            {
                // Copies the index into a local so the icon callback uses this iteration's slot,
                // not the counter after later increments.
                int slot = stepThruResources;
                ServiceLocator.ResourceCache.Create(asset.Icon, ResourceDeltaIconRoots[slot], (go) =>
                {
                    ResourceDeltaIconRoots[slot].AddChild(go);
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localScale = Vector3.one;
                    go.GetComponent<UIWidget>().depth = 1;
                });
            }

            stepThruResources++;

            // Only two label and icon slots are ever filled.
            if (stepThruResources >= 2)
            {
                break;
            }
        }

        if (WithBuilder)
        {
            gemCost += RushUtil.GetCheapestRushBuildingCost();
        }

        CostLabel.text = gemCost.ToString("N0");
        GemCost = gemCost;
        Source = source;
        SourceId = sourceId;

        string locPrefix = "oor_multiple";

        // Needs at least one positive amount; otherwise resourceList is empty and this indexing
        // throws.
        string resource1 = JB.Loc(resourceList[0]);
        string resource2 = string.Empty;

        // One shown resource uses the centred single layout and the "oor" keys. Two use
        // "oor_multiple". WithBuilder overrides both, leaving resource2 empty when only one
        // resource was shown.
        if (stepThruResources == 1)
        {
            CenterSingleResource();
            locPrefix = "oor";
        }
        else
        {
            resource2 = JB.Loc(resourceList[1]);
        }

        if(WithBuilder)
        {
            locPrefix = "oor_multiple_with_builders";
        }

        ServiceLocator.Stats.Count("ui", "oor_prompt", Source, SourceId, gemCost.ToString());

        // Only the "oor" keys are looked up in the "Resources" table; the other branches use the
        // default table.
        if (locPrefix == "oor")
        {
            HeaderLabel.text = JB.LocWithParams("oor_header", "Resources", Hash.Create("resourceName", JB.Loc(resourceList[0],"Resources")));
            BodyLabel.text = JB.LocWithParams("oor_body", "Resources", Hash.Create("resourceName", JB.Loc(resourceList[0], "Resources")));
        }
        else if(locPrefix == "oor_multiple_with_builders")
        {
            HeaderLabel.text = JB.Loc("oor_multiple_with_builders_header");
            string bName =  RushUtil.GetCheapestRushBuildingName();
            BodyLabel.text = JB.LocWithParams("oor_multiple_with_builders_body", Hash.Create("resource1", resource1, "resource2", resource2, "buildingId", bName));
        }
        else
        {
            HeaderLabel.text = JB.Loc(string.Concat(locPrefix, "_header"));
            BodyLabel.text = JB.LocWithParams(string.Concat(locPrefix, "_body"), Hash.Create("resource1", resource1, "resource2", resource2));
        }

        ServiceLocator.UIManager.OnPopupReady(this);
    }

    private void CenterSingleResource()
    {
        // Shifts the icon left by half the label's printed width, e.g. a label 80 wide puts the
        // icon at x = -40.
        float labelOffset = (ResourceDeltaLabels[0].printedSize.x / 2f);
        float newX = -labelOffset;

        ResourceDeltaIconRoots[0].gameObject.transform.setLocalX(newX);
    }

    /// <summary>
    /// If this popup requires a resource that have a capacity, reject the change if that resource is capped.
    /// Also goose cost if doing a multi-resource purchase.
    /// </summary>
    public bool PreflightPurchase()
    {
        // Capacity is checked resource by resource, and the first failure returns at once. The
        // summed cost is compared with the premium balance only after every resource has passed.
        int gemCost = 0;

        foreach (string resource in Deltas.Keys)
        {
            int resourceAmount = Deltas[resource];

            if (resourceAmount <= 0)
            {
                continue;
            }

            GameObject resTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(resource);
            ResourceComponent comp = resTemplate.GetComponent<ResourceComponent>();

            int cost = ServiceLocator.PremiumCurrencyManager.GetGemCostForResource(resource, resourceAmount, false);

            // Fails when current amount plus purchase exceeds the capping resource's value, e.g.
            // cap 1000, held 900, buying 200 gives 1100 and fails.
            if (!string.IsNullOrEmpty(comp.MaxQuantityResource) && GameState.Player.GetResourceValue(comp.MaxQuantityResource) < (resourceAmount + GameState.Player.GetResourceValue(resource)))
            {
                ServiceLocator.UIManager.ShowFlyupText(JB.Loc("need_capacity_" + resource, "Resources"), FlyupTextBehavior.ERROR, "FlyupText");
                return false;
            }

            gemCost += cost;
        }

        if(gemCost <= GameState.Player.GetResourceValue("e_resource_premium"))
        {
            return true;
        }
        else
        {
            // On a shortfall, opens the premium popup and closes through base.Close, so neither
            // the cancel stat nor the fail delegate fires.
            OutOfPremiumPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<OutOfPremiumPopup>("OutOfPremiumPopup");
            popup.Setup(JB.Loc("oor_pop_header"), JB.Loc("oor_pop_body"), JB.Loc("oor_pop_button"), Source, SourceId, null, null);
            base.Close();
            return false;
        }
    }

    /// <summary>
    /// Virtual, so subclasses can change how a purchase starts. The base version goes straight to
    /// the purchase.
    /// </summary>
    public virtual void OnPurchaseStart()
    {
        OnPurchaseConfirmed();
    }

    private void ShowConfirmPopup()
    {
        string title = string.Empty;
        string text = string.Empty;

        // Counts every entry, including ones with zero or negative amounts.
        if (Deltas.Count > 1)
        {
            title = JB.Loc("oor_pop_confirm_title_multiple");

            if(WithBuilder)
            {
                text = JB.LocWithParams("oor_pop_confirm_body_multiple_with_rush", Hash.Create("building", RushUtil.GetCheapestRushBuildingName()));
            }else
            {
                text = JB.Loc("oor_pop_confirm_body_multiple");
            }
        }
        else
        {
            title = JB.Loc("oor_pop_confirm_title");

            if (WithBuilder)
            {
                text = JB.LocWithParams("oor_pop_confirm_body_with_rush", Hash.Create("building", RushUtil.GetCheapestRushBuildingName()));
            }
            else
            {
                text = JB.Loc("oor_pop_confirm_body");
            }
        }

        EventDelegate del = new EventDelegate();
        del.target = this;
        // Resolved by name when the buy button fires, so renaming OnPurchaseConfirmed breaks this
        // link.
        del.methodName = "OnPurchaseConfirmed";

        OneButtonPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<OneButtonPopup>("DefaultPopup");
        popup.SetupBuy(title, text, GemCost.ToString(), del);
    }

    private void OnPurchaseConfirmed()
    {
        // PreflightPurchase has already shown a message or switched popups when it returns false.
        if(!PreflightPurchase())
        {
            return;
        }

        // The rush runs before any resource is granted. It assumes the active scene is a MapScene.
        if(WithBuilder)
        {
            MapScene currScene = ServiceLocator.SceneManager.GetActiveScene() as MapScene;
            currScene.RushUpgrade();
        }

        foreach (string resource in Deltas.Keys)
        {
            int resourceAmount = Deltas[resource];

            if (resourceAmount <= 0)
            {
                continue;
            }

            GameObject resTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(resource);
            ResourceComponent comp = resTemplate.GetComponent<ResourceComponent>();

            int cost = ServiceLocator.PremiumCurrencyManager.GetGemCostForResource(resource, resourceAmount, false);

            // Here an over-capacity resource is skipped and the loop continues, instead of
            // aborting as in PreflightPurchase.
            if (!string.IsNullOrEmpty(comp.MaxQuantityResource) && GameState.Player.GetResourceValue(comp.MaxQuantityResource) < (resourceAmount + GameState.Player.GetResourceValue(resource)))
            {
                ServiceLocator.UIManager.ShowFlyupText(JB.Loc("need_capacity_" + resource, "Resources"), FlyupTextBehavior.ERROR, "FlyupText");
                continue;
            }

            // Each cost is compared with the balance left after earlier resources in this loop
            // were paid.
            if (cost <= GameState.Player.GetResourceValue("e_resource_premium"))
            {
                GameState.Player.GrantResource("e_resource_premium", -cost);
                GameState.Player.GrantResource(resource, resourceAmount);

                //Stat Recording
                if (SuccessDelegate != null && SuccessDelegate.methodName == "StartUpgrade")
                {
                    // An upgrade purchase is recognised by the delegate's method name. It logs a
                    // building purchase tagged with the template id and current level, e.g.
                    // "level_3".
                    UpgradeInteraction upg = SuccessDelegate.target as UpgradeInteraction;
                    if (upg != null)
                    {
                        EntityPersistentData data = GameState.Map.Fixtures[upg.Controller.EntityId];
                        ServiceLocator.Stats.Purchase(resource, "e_resource_premium", cost, resourceAmount, "building", "resources", upg.Controller.EntityTemplateId, "level_" + data.Upgrade.UpgradeLevel);
                    }
                }
                else if (SpendCallback != null)
                {
                    SpendCallback(resource, "e_resource_premium", cost, resourceAmount);
                }

                // Logs the popup's whole GemCost once for each resource bought, not this
                // resource's own cost.
                ServiceLocator.Stats.Count("ui", "oor_complete", Source, SourceId, GemCost.ToString());
                DidPurchase = true;

                // Purchase OOR item as its own transaction so that it can showup as its own line item on the server
                ExchangeCurrencyTransaction purchaseResource = new ExchangeCurrencyTransaction(resource, resourceAmount);
                purchaseResource.queue();
            }
            else
            {
                // Resources bought earlier in this loop stay bought, and the success delegate does
                // not run.
                ServiceLocator.Stats.Count("ui", "oor_fail", Source, SourceId, GemCost.ToString());
                OutOfPremiumPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<OutOfPremiumPopup>("OutOfPremiumPopup");
                popup.Setup(JB.Loc("oor_pop_header"), JB.Loc("oor_pop_body"), JB.Loc("oor_pop_button"), Source, SourceId, null, null);
                base.Close();
                return;
            }
        }
        
        // Runs even if some resources were skipped for capacity.
        if(SuccessDelegate != null)
        {
            SuccessDelegate.Execute();
        }

        base.Close();
    }

    public override void Close()
    {
        // DidPurchase only controls the stat. The fail delegate runs on every call to this
        // override.
        if (!DidPurchase)
        {
            ServiceLocator.Stats.Count("ui", "oor_cancel", Source, SourceId, GemCost.ToString());
        }

        if (FailDelegate != null)
        {
            FailDelegate.Execute();
        }

        base.Close();
    }
}
