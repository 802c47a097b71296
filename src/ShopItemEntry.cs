/*
 * A shop card for one building template, filled once by Init. Init shows the first "Purchase" cost
 * and sets the lock state from the "Locked" requirements. It counts owned buildings against the
 * limit and fills the second line with either the upgrade time or a second cost. Icons load
 * through the resource cache and are grayed out when the card is locked. Click relies on isLocked
 * from Init. An unlocked fixture it can afford starts map placement, another affordable item is
 * bought directly, and an unaffordable one opens the out-of-resource popup with Click named as its
 * callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ShopItemEntry : MonoBehaviour, IShopItemEntry
{
    public UISprite Background;
    public UISprite TitleBgL;
    public UISprite TitleBgR;
    public GameObject IconContainer;
    public UILabel ItemName;
    public UILabel ItemDescription;
    public GameObject LineItems;
    public GameObject LineItem1IconContainer;
    public UILabel LineItem1Text;
    public GameObject LineItem2IconContainer;
    public UILabel LineItem2Text;
    public GameObject UnlockRoot;
    public UILabel UnlockLabel;
    public UILabel BuiltLabel;

    protected string entityTemplateId;
    /// <summary>
    /// The caller must be a BaseShopPopup, or the cast throws an InvalidCastException.
    /// </summary>
    protected BaseShopPopup shop;

    /// <summary>
    /// Set only in Init when the "Locked" check fails. The icon callbacks and Click read it
    /// afterwards.
    /// </summary>
    protected bool isLocked;

    public void Init(string entityTemplateId, IShopPopup caller)
    {
        this.entityTemplateId = entityTemplateId;
        this.shop = (BaseShopPopup)caller;

        // Name and description come from the "Buildings" table, keyed "<id>_title" and
        // "<id>_desc".
        ItemName.text = JB.Loc(entityTemplateId + "_title", "Buildings");
        ItemDescription.text = JB.Loc(entityTemplateId + "_desc", "Buildings");

        GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(this.entityTemplateId);

        if(entityTemplate != null && entityTemplate.HasComponent<ShopComponent>())
        {
            ShopComponent shopComponent = entityTemplate.GetComponent<ShopComponent>();

            List<Requirement> purchaseRequirements = shopComponent.ShopRequirements.GetResourcesRequired("Purchase", null);
            // The first "Purchase" requirement is always shown as the main cost, so the list needs
            // at least one entry.
            LineItem1Text.text = purchaseRequirements[0].Value.ToString("N0");

            if(shopComponent.ShopRequirements.HasRequirements("Locked"))
            {
                // A failed check locks the card. The cost line is swapped for the upgrade prompt
                // only when a positive guildhall level is required above the player's current one.
                // For example, requiring 5 while at 3 shows the prompt with level 5. Otherwise the
                // card stays locked but still shows its costs.
                if(!shopComponent.ShopRequirements.Check("Locked").Success)
                {
                    isLocked = true;
                    int requiredLevel = shopComponent.ShopRequirements.GetRequiredGuildhallLevel("Locked", null);
                    if(requiredLevel > 0 && requiredLevel > GameState.Player.GetCounterValue("GuildhallLevel"))
                    {
                        LineItems.SetActive(false);
                        UnlockRoot.SetActive(true);
                        UnlockLabel.text = JB.LocWithParams("shop_upgrade_stronghold_prompt", Hash.Create("level", requiredLevel.ToString()));
                    }
                }
            }
            
            if(shopComponent.ShopRequirements.HasRequirements("Locked"))
            {
                // A capacity of 0 is treated as 1. Int32.MaxValue means there is no limit, so no
                // counter is shown.
                int buildingLimit = shopComponent.ShopRequirements.GetBuildingOwnedCapacity("Locked", null);
                if(buildingLimit == 0)
                    buildingLimit = 1;

                if(buildingLimit != Int32.MaxValue)
                {
                    int numBuilt = 0;

                    // Scans every fixture on the map. With 2 matching buildings and a limit of 3,
                    // the label reads "2/3".
                    foreach(string fixtureId in GameState.Map.Fixtures.Keys)
                    {
                        string buildingType = GameState.Map.Fixtures[fixtureId].EntityTemplateId;
                        GameObject fixtureTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(buildingType);
                        JuiceboxGameObjectComponent fixtureComponent = fixtureTemplate.GetComponent<JuiceboxGameObjectComponent>();
                        // Buildings count as the same kind when they share the template or a parent
                        // (Inherits), so variants of one base type share the limit.
                        if(buildingType == this.entityTemplateId || (!string.IsNullOrEmpty(fixtureComponent.Inherits) && fixtureComponent.Inherits == entityTemplate.GetComponent<JuiceboxGameObjectComponent>().Inherits))
                            numBuilt++;
                    }

                    BuiltLabel.text = numBuilt.ToString() + "/" + buildingLimit.ToString();
                    BuiltLabel.gameObject.SetActive(true);
                }
            }

            // The cost resource's CounterName is looked up as a template to find its icon. The
            // icon is placed at the container origin at unit scale, and at the label's depth so
            // the two draw together.
            GameObject lineItem1Template = ServiceLocator.EntityTemplates.getEntityTemplateByName(purchaseRequirements[0].CounterName);
            if (lineItem1Template != null)
            {
                AssetComponent assetComponent = lineItem1Template.GetComponent<AssetComponent>();
                if (assetComponent != null)
                {
                    // Create the Icon.
                    ServiceLocator.ResourceCache.Create(
                        assetComponent.Icon,
                        this.LineItem1IconContainer,
                        delegate(GameObject go)
                        {
                            this.LineItem1IconContainer.AddChild(go);
                            go.transform.localPosition = Vector3.zero;
                            go.transform.localScale = Vector3.one;
                            go.GetComponent<UIWidget>().depth = this.LineItem1Text.depth;

                            if(isLocked)
                                go.GetComponent<UIWidget>().Grayscale();
                        }
                    );
                }
                else
                {
                    GameLog.warn("AssetComponent not found for " + purchaseRequirements[0].CounterName);
                }
            }
            else
            {
                GameLog.warn("Invalid cost resource " + purchaseRequirements[0].CounterName);
            }

            // If the shop item has an UpgradeComponent instead of a second resource cost, use the "Hourglass" as the second icon.
            if(entityTemplate.HasComponent<UpgradeComponent>())
            {
                UpgradeComponent upgrade = entityTemplate.GetComponent<UpgradeComponent>();
                // The hourglass prefab is fetched and attached right away, while the cost icons
                // arrive through a callback.
                LineItem2Text.text = Util.FormatTime(upgrade.UpgradeTime);

                GameObject hourglass = ServiceLocator.ResourceCache.FetchPrefabFromDisk("HourglassIcon");

                this.LineItem2IconContainer.AddChild(hourglass);
                hourglass.transform.localPosition = Vector3.zero;
                hourglass.transform.localScale = Vector3.one;
                hourglass.GetComponent<UIWidget>().depth = this.LineItem2Text.depth;

                if(isLocked)
                    hourglass.GetComponent<UIWidget>().Grayscale();
            }
            else if(purchaseRequirements.Count > 1)
            {
                LineItem2Text.text = purchaseRequirements[1].Value.ToString("N0");
                GameObject lineItem2Template = ServiceLocator.EntityTemplates.getEntityTemplateByName(purchaseRequirements[1].CounterName);
                if (lineItem2Template != null)
                {
                    AssetComponent assetComponent = lineItem2Template.GetComponent<AssetComponent>();
                    if (assetComponent != null)
                    {
                        // Create the Icon.
                        ServiceLocator.ResourceCache.Create(
                            assetComponent.Icon,
                            this.LineItem2IconContainer,
                            delegate(GameObject go)
                            {
                                this.LineItem2IconContainer.AddChild(go);
                                go.transform.localPosition = Vector3.zero;
                                go.transform.localScale = Vector3.one;
                                go.GetComponent<UIWidget>().depth = this.LineItem2Text.depth;

                                if(isLocked)
                                    go.GetComponent<UIWidget>().Grayscale();
                            }
                        );
                    }
                    else
                    {
                        GameLog.warn("AssetComponent not found for " + purchaseRequirements[1].CounterName);
                    }
                }
                else
                {
                    GameLog.warn("Invalid cost resource " + purchaseRequirements[1].CounterName);
                }
            }
        }

        if(isLocked)
        {
            Background.Grayscale();
            TitleBgR.Grayscale();
            TitleBgL.Grayscale();
        }

        // The main icon is scaled so its longer side becomes 200 while keeping its aspect ratio.
        // Example: 300×150 becomes height 150×200/300 = 100 and width 200. A null result leaves
        // the container empty.
        if(entityTemplate != null && entityTemplate.HasComponent<AssetComponent>())
        {
            AssetComponent assetComponent = entityTemplate.GetComponent<AssetComponent>();
            // Create the Icon.
            ServiceLocator.ResourceCache.Create(
                assetComponent.Icon, 
                1,
                this.IconContainer,
                true,
                true,
                delegate(GameObject go)
                {
                    if (go != null)
                    {
                        this.IconContainer.AddChild(go);
                        go.transform.localPosition = Vector3.zero;
                        go.transform.localScale = Vector3.one;

                        if(go.GetComponent<UIBasicSprite>().width > go.GetComponent<UIBasicSprite>().height)
                        {
                            go.GetComponent<UIBasicSprite>().height = (int)(go.GetComponent<UIBasicSprite>().height*(200f/go.GetComponent<UIBasicSprite>().width));
                            go.GetComponent<UIBasicSprite>().width = 200;
                        }
                        else
                        {
                            go.GetComponent<UIBasicSprite>().width = (int)(go.GetComponent<UIBasicSprite>().width*(200f/go.GetComponent<UIBasicSprite>().height));
                            go.GetComponent<UIBasicSprite>().height = 200;
                        }

                        if(isLocked)
                            go.GetComponent<UIWidget>().Grayscale();
                    }
                }
            );
        }
    }

    public void Click()
    {
        GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(this.entityTemplateId);
        ShopComponent shopComponent = entityTemplate.GetComponent<ShopComponent>();

        if(!isLocked)
        {
            // Fixtures are not bought here. The shop closes and the map scene enters placement
            // mode for this template.
            if(entityTemplate.HasComponent<FixtureComponent>() && shopComponent.ShopRequirements.Check("Purchase").Success)
            {
                MapScene mapScene = ServiceLocator.SceneManager.GetActiveScene() as MapScene;
                mapScene.EnableBuyPlacementState(this.entityTemplateId);
                this.shop.Close();
            }
            else if(shopComponent.ShopRequirements.Check("Purchase").Success)
            {
                shopComponent.ShopRequirements.Process("Purchase");
                this.shop.Close();
            }
            else
            {
                 // The consume deltas for "Purchase" are passed as the shortage.
                 Dictionary<string, int> consumes = shopComponent.ShopRequirements.GetConsumeDeltas("Purchase", null);
                 ServiceLocator.UIManager.ShowOutOfResource(consumes, "shop", entityTemplateId, this, "Click");
            }
        }
        else
        {
            // Locked cards only show the localized "Locked" requirement message.
            ServiceLocator.UIManager.ShowFlyupText(shopComponent.ShopRequirements.GetLocalizedMessage("Locked"), FlyupTextBehavior.ERROR, "FlyupText");
        }
    }
}
