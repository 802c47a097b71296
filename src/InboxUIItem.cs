/*
 * Drives one inbox row: fills its labels, icons and buttons by message type, reacts to claim, sell
 * and open clicks, and shows flyups once a message is done. Init dispatches on MessageType to one
 * of three setup methods; any other type leaves the row as the prefab has it. A plain claim calls
 * Message.Claim and, unless the message needs a blocking claim, runs Cleanup at frame end, which
 * shows the flyup and then hands the row back to InboxPopup.HandleMessageClaimed. The chest path
 * runs BeginOpen, OnOpenAnimationReady and OnTreasureChestSuccess, and finishes in
 * OnOpenAnimationComplete once the animation, asset loading and results popup are all in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Valteren.UI.View;

public class InboxUIItem : MonoBehaviour
{
    /// <summary>
    /// Set by Init; every callback that removes or redraws this row goes through it.
    /// </summary>
    protected InboxPopup ParentPopup;

    protected InboxItem Message;

    public GameObject IconRoot;
    public UILabel TitleLabel;
    public UILabel QuantityLabel;
    public UILabel DescriptionLabel;
    public UILabel CTALabel;
    public UILabel AgoLabel;

    public GameObject TwoButtonLayoutGO;
    public GameObject OneButtonLayoutGO;
    public UILabel AcceptButtonUILabel;
    public UILabel DeclineButtonUILabel;

    /// <summary>
    /// Parallel per-slot arrays for event rewards; SetupAsEventPrizeGrant indexes slots 0 to 5, so
    /// each array needs at least six entries.
    /// </summary>
    public GameObject[] ItemContainers;
    public GameObject[] IconContainers;
    public UILabel[] ItemLabels;
    public HeroChiclet[] ItemChiclets;

    /// <summary>
    /// Set only when a hero sale is confirmed; it makes HandleFlyup show the sale proceeds instead
    /// of the hero flyup.
    /// </summary>
    protected bool DidCancel;
    /// <summary>
    /// Resource id and truncated amount from the hero's sell grant, captured by ConfirmHeroSell for
    /// DoHeroSoldFlyup.
    /// </summary>
    protected string HeroSoldResource;
    protected int HeroSoldCount;

    /// <summary>
    /// Results popup opened by OnTreasureChestSuccess; null until the chest transaction succeeds.
    /// </summary>
    protected ShopResultsPopup OpenResultsPopup;
    protected OpenItemAnimationSequence AnimSequence;

    /// <summary>
    /// Together with AllAssetsLoaded, one of the conditions OnOpenAnimationComplete checks before
    /// it finishes the chest open.
    /// </summary>
    protected bool OpenAnimationComplete;
    protected bool AllAssetsLoaded;

    public void Init(InboxItem message, InboxPopup popup)
    {
        Message = message;
        ParentPopup = popup;

        // The label is optional. The L suffix makes SentOn*1000 a long product, so the timestamp
        // is scaled by 1000 in long arithmetic before formatting.
        if (AgoLabel != null)
            AgoLabel.text = Util.FormatChatTime(message.SentOn*1000L);

        // Types other than these three get no setup, so their labels keep the prefab's contents.
        switch (message.MessageType)
        {
            case "EventGrant":
                SetupAsEventPrizeGrant();
                break;
            case "HeroGrant":
                SetupAsHeroGrant();
                break;
            case "ResourceGrant":
                SetupAsResourceGrant();
                break;
        }
    }

    public void SetupAsEventPrizeGrant()
    {
        // Event prize rows read EventTitle, EventRank and EventIcon from Args; the rank is
        // converted to int so it can be shown grouped.
        TitleLabel.text = JB.LocWithParams("inbox_event_over_title", Hash.Create("name", Message.Args["EventTitle"]));
        DescriptionLabel.text = JB.LocWithParams("inbox_event_rank", Hash.Create("rank", System.Convert.ToInt32(Message.Args["EventRank"]).ToString("N0")));
        CTALabel.text = JB.Loc("inbox_claim_item");

        // The event icon loads asynchronously; a null result leaves IconRoot empty.
        ServiceLocator.ResourceCache.Create(Message.Args["EventIcon"].ToString(),IconRoot,
            (icon) =>
            {
                if (icon != null)
                {
                    IconRoot.AddChild(icon);
                    icon.transform.localPosition = Vector3.zero;
                    icon.transform.localScale = Vector3.one;
                    icon.GetComponent<UIWidget>().depth = 5;
                }
            },false);

        // i is the next free reward slot; a hero takes slot 0 as a chiclet, with that slot's icon
        // container hidden.
        int i = 0;
        if (Message.Hero != null && !string.IsNullOrEmpty(Message.Hero.EntityTemplateId))
        {
            ItemContainers[0].SetActive(true);
            IconContainers[0].SetActive(false);
            ItemLabels[0].text = "";
            ItemChiclets[0].gameObject.SetActive(true);
            ItemChiclets[0].Init(Message.Hero, true, true);
            i++;
        }

        if (Message.Assets != null)
        {
            foreach (var s in Message.Assets)
            {
                // The hero's template id is skipped because slot 0 already shows it.
                if (Message.Hero != null && s == Message.Hero.EntityTemplateId)
                    continue;

                // Only six slots exist; extra assets are passed over rather than ending the loop.
                if (i >= 6) continue;

                // Quantity comes from Args under the asset's id and defaults to 1: Assets
                // ["a","b"] with Args {a: 500} show 500 and 1.
                var qty = 1;
                if (Message.Args.ContainsKey(s))
                    qty = System.Convert.ToInt32(Message.Args[s]);

                ItemContainers[i].SetActive(true);
                IconContainers[i].SetActive(true);
                ItemLabels[i].text = qty.ToString("N0");
                ItemChiclets[i].gameObject.SetActive(false);

                var item = ServiceLocator.EntityTemplates.getEntityTemplateByName(s, false);
                var asset = item.GetComponent<AssetComponent>();

                // Copies the slot index so the load callback fills this slot; without the copy,
                // the lambda would see i after later increments.
                var scopeHack = i;

                ServiceLocator.ResourceCache.Create(asset.Icon, IconContainers[scopeHack], (go) =>
                {
                    IconContainers[scopeHack].AddChild(go);
                    go.transform.localPosition = Vector3.zero;
                    // Icons up to 60 wide and under 60 high are doubled, so a 40x40 widget draws
                    // as 80x80; larger icons keep scale 1 and hide the container's own sprite.
                    if (go.GetComponent<UIWidget>().width <= 60 && go.GetComponent<UIWidget>().height < 60)
                    {
                        go.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);
                    }
                    else
                    {
                        go.transform.localScale = Vector3.one;
                        IconContainers[scopeHack].GetComponent<UISprite>().enabled = false;
                    }

                    // Depth 20 draws the icon above its container.
                    go.GetComponent<UIWidget>().depth = 20;
                }, false);
                
                i++;
            }
        }

        if (i < 6)
        {
            var x = i;
            // Hides every unfilled slot: a hero and two assets leave i at 3, so slots 3, 4 and 5
            // are hidden.
            for (i = x; i < 6; i++)
            {
                ItemContainers[i].SetActive(false);
            }
        }
    }

    public void SetupAsHeroGrant()
    {
        var eTemp = ServiceLocator.EntityTemplates.getEntityTemplateByName(Message.Hero.EntityTemplateId, false);
        var stats = eTemp.GetComponent<StatisticsComponent>();

        // Sellable heroes get a two-button layout with sell and claim; other heroes get a single
        // claim button.
        bool CanSell = false;
        if (stats.CanSell(Message.Hero))
            CanSell = true;

        if (CanSell)
        {
            OneButtonLayoutGO.SetActive(false);
            TwoButtonLayoutGO.SetActive(true);
            DeclineButtonUILabel.text = JB.Loc("button_label_sell");
            AcceptButtonUILabel.text = JB.Loc("inbox_claim_item");
        }
        else
        {
            OneButtonLayoutGO.SetActive(true);
            TwoButtonLayoutGO.SetActive(false);
            CTALabel.text = JB.Loc("inbox_claim_item");
        }

        QuantityLabel.text = JB.Loc("inbox_new_hero");
        DescriptionLabel.text = JB.LocWithParams("inbox_new_hero_description", Hash.Create("class", JB.Loc(Message.Hero.EntityTemplateId, "Classes")));
        TitleLabel.text = JB.Loc(Message.Hero.EntityTemplateId, "Classes");

        // A hero chiclet is placed in the icon root and reset to the root's origin and scale
        // before Init.
        var item = ServiceLocator.ResourceCache.FetchPrefabFromDisk("HeroChiclet");

        IconRoot.AddChild(item);
        item.transform.localScale = Vector3.one;
        item.transform.localPosition = Vector3.zero;

        var chiclet = item.GetComponent<HeroChiclet>();

        chiclet.AtMaxLevel = false;
        chiclet.Init(Message.Hero, true, true);
    }

    public void SetupAsResourceGrant()
    {
        OneButtonLayoutGO.SetActive(true);
        TwoButtonLayoutGO.SetActive(false);

        // Resource id and quantity come from Args; DoResourceFlyup reads the same keys again.
        var resourceId = Message.Args["Resource"] as string;
        var quantity = System.Convert.ToDouble(Message.Args["Quantity"]);
        if (Message.RequiresBlockingClaim)
        {
            CTALabel.text = JB.Loc("inbox_open_resource");
        }
        else
        {
            CTALabel.text = JB.Loc("inbox_claim_resource");
        }
        QuantityLabel.text = "<" + quantity.ToString("N0");
        // Text source order: blocking claims use the id's _title and _tooltip keys, ids with an
        // Items entry use the item name, and all others use the Resources table with a quantity
        // phrase.
        if (Message.RequiresBlockingClaim)
        {
            TitleLabel.text = JB.Loc(resourceId + "_title");
            DescriptionLabel.text = JB.Loc(resourceId + "_tooltip");
            
        }
        else if (JB.HasKey(resourceId, "Items"))
        {
            TitleLabel.text = JB.Loc(resourceId, "Items");
            DescriptionLabel.text = JB.LocWithParams("inbox_new_item_description",
                Hash.Create("resource", JB.Loc(resourceId, "Items")));
            
        }
        else
        {
            TitleLabel.text = JB.Loc(resourceId, "Resources");
            var amtToken = resourceId + "_amountPlural";
            // Quantities of 1 or less, including 0, use the singular phrase; 2 and up use the
            // plural.
            if (quantity <= 1)
                amtToken = resourceId + "_amountSingular";

            var resourceWithQuantity = JB.LocWithParams(amtToken, "Resources", Hash.Create("amount", quantity.ToString("N0")));

            DescriptionLabel.text = JB.LocWithParams("inbox_new_resource_description",
                Hash.Create("resourceWithQuantity", resourceWithQuantity));
        }

        

        var resource = ServiceLocator.EntityTemplates.getEntityTemplateByName(resourceId, false);

        var asset = resource.GetComponent<AssetComponent>();
        ServiceLocator.ResourceCache.Create(asset.FramedIcon, IconRoot, (icon) =>
        {
            if (icon != null)
            {
                IconRoot.AddChild(icon);
                icon.transform.localPosition = Vector3.zero;
                icon.transform.localScale = Vector3.one;
                // The framed icon keeps its aspect ratio while its width is set to 100, and it
                // sits one depth above the quantity label.
                icon.GetComponent<UIWidget>().keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
                icon.GetComponent<UIWidget>().SetWidth(100);
                icon.GetComponent<UIWidget>().depth = QuantityLabel.GetComponent<UIWidget>().depth+1;
            }
        }, false);
    }

    /************************
     * Item Flyups
     ************************/
    public void HandleFlyup()
    {
        // Picks the flyup for a finished row; Cleanup calls this just before handing the row back.
        switch (Message.MessageType)
        {
            case "HeroGrant":
                if (DidCancel)
                {
                    DoHeroSoldFlyup();
                }
                else
                {
                    DoHeroFlyup(true);
                }
                break;
            case "ResourceGrant":
                // Blocking resource claims get no flyup here.
                if (!Message.RequiresBlockingClaim)
                {
                    DoResourceFlyup();
                }
                break;
            case "EventGrant":
                {
                    var delay = 0.0f;

                    // An event hero shows its flyup first and pushes the resource flyups back by
                    // 0.2 seconds.
                    if (Message.Hero != null && !string.IsNullOrEmpty(Message.Hero.EntityTemplateId))
                    {
                        DoEventHeroFlyup();
                        delay += 0.2f;
                    }
                    ServiceLocator.SoundManager.PlayClip("HB Title_Up_Bonus Stinger v1");
                    DoEventResourceFlyup(delay);
                }
                break;
        }
    }

    public void DoHeroFlyup(bool doSound = true)
    {
        if (doSound)
        {
            ServiceLocator.SoundManager.PlayClip("HB Title_Up_Bonus Stinger v1");    
        }
        
        ServiceLocator.UIManager.ShowFlyupText(JB.LocWithParams("e_flyup_heroplaced_message", Hash.Create("className", JB.Loc(Message.Hero.EntityTemplateId, "Classes"))), FlyupTextBehavior.DEFAULT, "FlyupText");
    }

    public void DoHeroSoldFlyup()
    {
        // Relies on HeroSoldResource and HeroSoldCount, which ConfirmHeroSell sets before the
        // sale.
        var resource = HeroSoldResource;

        ServiceLocator.UIManager.ShowResourceFlyup(resource, HeroSoldCount);
    }

    public void DoEventHeroFlyup()
    {
        ServiceLocator.UIManager.ShowFlyupText(JB.LocWithParams("inbox_defer", Hash.Create("item", JB.Loc(Message.Hero.EntityTemplateId, "Classes"))), FlyupTextBehavior.DEFAULT, "FlyupText");
    }

    public void DoResourceFlyup()
    {
        var resource = Message.Args["Resource"] as string;
        var quantity = System.Convert.ToDouble(Message.Args["Quantity"]);
        ServiceLocator.UIManager.ShowResourceFlyup(resource, quantity);
    }

    /// <summary>
    /// Every Args entry except the three event metadata keys is treated as a resource id and
    /// amount. Each flyup starts 0.2 seconds after the previous one, so a hero, coins and food show
    /// at 0, 0.2 and 0.4 seconds.
    /// </summary>
    public void DoEventResourceFlyup(float delay)
    {
        foreach (var resource in Message.Args)
        {
            if (resource.Key != "EventTitle" && resource.Key != "EventRank" && resource.Key != "EventIcon")
            {
                var resourceId = resource.Key;
                var quantity = System.Convert.ToDouble(resource.Value);
                var displayText = JB.LocWithParams("inbox_defer", Hash.Create("item", quantity.ToString("N0")));
                // Coin, food and upgrade materials get their own text colors; other resources use
                // white.
                if (resourceId == "e_resource_coin")
                {
                    ServiceLocator.UIManager.ShowFlyupTextForResource(displayText, new Color(1.0f, 0.9098039f, 0.1764706f), resourceId, delay);
                }
                else if (resourceId == "e_resource_food")
                {
                    ServiceLocator.UIManager.ShowFlyupTextForResource(displayText,
                        new Color(0.90588236f, 0.69411767f, 0), resourceId, delay);
                }
                else if (resourceId == "e_resource_upgradematerials")
                {
                    ServiceLocator.UIManager.ShowFlyupTextForResource(displayText, new Color(0.16470589f, 0.8156863f, 1f), resourceId, delay);
                }
                else
                {
                    ServiceLocator.UIManager.ShowFlyupTextForResource(displayText, Color.white, resourceId, delay);
                }

                delay += 0.2f;
            }
        }
    }


    /***********************
     * Claim Message Callback
     ***********************/

    public void OnClaimClicked()
    {
        if (Message.CanClaim())
        {
            ServiceLocator.Stats.Count("inbox", "claim", Message.MessageType);
            Message.Claim(this);
            // Non-blocking claims finish at the end of the frame; blocking ones are not cleaned up
            // here.
            if (!Message.RequiresBlockingClaim)
            {
                JB.OnFrameEnd(Cleanup);
            }
        }
    }

    /// <summary>
    /// Takes the opening sequence from the resource template's shop configuration and shows it
    /// inside the parent popup.
    /// </summary>
    public void BeginOpen()
    {
        // Get the resource's configuration, instantiate the sequence from the prefab
        var resourceId = Message.Args["Resource"] as string;
        var prefabGO = ServiceLocator.EntityTemplates.getEntityTemplateByName(resourceId, false);
        var shopConfigGO = prefabGO.GetComponent<ShopItemConfigurationComponent>();

        AnimSequence = shopConfigGO.GetAnimationSequence();
        ParentPopup.RenderOpeningSequence(AnimSequence);

        // The two callbacks are named by string, so renaming OnOpenAnimationComplete or
        // OnOpenAnimationReady means updating these strings.
        AnimSequence.StartAnim(this, "OnOpenAnimationComplete", "OnOpenAnimationReady");
    }

    /// <summary>
    /// Once the animation is ready, the chest claim is queued as a transaction keyed by resource id
    /// and message id, and success goes to OnTreasureChestSuccess.
    /// </summary>
    public void OnOpenAnimationReady()
    {
        var resourceId = Message.Args["Resource"] as string;

        new ClaimTreasureChestInboxTransaction(resourceId, Message.MessageId)
        {
            SuccessCallback = OnTreasureChestSuccess
        }.queue();
    }

    public void OnOpenAnimationComplete()
    {
        OpenAnimationComplete = true;
        // Finishing needs the animation done, assets loaded and the results popup open; only then
        // is the popup completed, the animation destroyed and the row cleaned up.
        // OnAllAssetsLoaded only sets its flag and calls CompleteAnim, so the finish happens in
        // this method alone.
        if (OpenAnimationComplete && AllAssetsLoaded && OpenResultsPopup != null)
        {
            OpenResultsPopup.CompleteInit();
            Destroy(AnimSequence.gameObject);
            Cleanup();
            
        }
    }

    public void OnAllAssetsLoaded()
    {
        AllAssetsLoaded = true;

        // AnimSequence is null while no open has started.
        if (AnimSequence != null)
        {
            AnimSequence.CompleteAnim();
        }
    }

    public void OnTreasureChestSuccess(BaseTransaction bxact)
    {
        // Marks the message dirty, so Cleanup makes the parent rebuild all rows instead of
        // removing just this one.
        Message.DidDirty = true;
        var tBxact = bxact as ClaimTreasureChestInboxTransaction;
        MapScene.SyncTownHUD();

        var itemGO = ServiceLocator.EntityTemplates.getEntityTemplateByName(tBxact.EntityTemplateId, false);
        var results = tBxact.PurchaseResults;

        var shopGO = itemGO.GetComponent<ShopComponent>();
        var shopConfigGO = itemGO.GetComponent<ShopItemConfigurationComponent>();
        
        // The results popup comes from the prefab name in the chest's shop configuration; its
        // Setup gets the shop component, purchased items, raw items and granted heroes.
        var popup = ServiceLocator.UIManager.OpenPopupImmediate<ShopResultsPopup>(shopConfigGO.resultsPopupPrefabName, true, false);
        OpenResultsPopup = popup;
        var Params = new Dictionary<string, object>();
        Params["ShopComponent"] = shopGO;
        Params["PurchasedItems"] = results.Items;
        Params["PurchasedItemsRaw"] = ((IPurchaseHeroesResult)results).ItemsRaw;
        Params["GrantedHeroes"] = ((IPurchaseHeroesResult)results).Heroes;
 
        // OnAllAssetsLoaded is passed by name, with this item as its target.
        popup.Setup(null, Params, "OnAllAssetsLoaded", this);
    }


    /**********************
     * Cancel Message Logic
     **********************/
    public void OnCancelClicked()
    {
        // Only hero grants act on cancel; other types ignore it.
        switch (Message.MessageType)
        {
            case "HeroGrant":
                ConfirmHeroSell();
                break;
        }
    }

    public void ConfirmHeroSell()
    {
        var hUnit = ServiceLocator.EntityTemplates.getEntityTemplateByName(Message.Hero.EntityTemplateId, false);

        string itemToGrant = null;
        double itemQty = 0;
        string itemIcon = null;

        var args = new Dictionary<string, object>();
        args["heroData"] = Message.Hero;
        // OnSell triggers are evaluated with the hero as heroData. The first grant whose template
        // has an AssetComponent supplies the sale resource, amount and icon, so a coin grant of
        // 250.0 gives HeroSoldCount 250.
        var grants = ServiceLocator.TriggerManager.GetGrants(hUnit.GetComponent<TriggerComponent>().GetTriggersByKey("OnSell"), args);
        foreach (var grant in grants)
        {
            var itemGo = ServiceLocator.EntityTemplates.getEntityTemplateByName(grant.Key, false);
            if (itemGo.HasComponent<AssetComponent>())
            {
                itemQty = grant.Value;
                itemToGrant = grant.Key;
                var assetComp = itemGo.GetComponent<AssetComponent>();
                itemIcon = assetComp.Icon;
                break;
            }
        }
        HeroSoldCount = (int)itemQty;
        HeroSoldResource = itemToGrant;

        // SellHeroConfirmed is passed by name as the confirmation popup's callback.
        OneButtonPopup pop = ServiceLocator.UIManager.OpenPopupImmediate<OneButtonPopup>("DefaultPopup", true, false);
        pop.SetupSell(
            JB.Loc("sell_hero_title"),
            JB.LocWithParams("sell_hero_desc", Hash.Create("hero", JB.Loc(Message.Hero.EntityTemplateId, "Classes"),
                "amount", itemQty.ToString(), "itemName", JB.Loc(itemToGrant, "Resources"))),
            JB.Loc("sell_hero_desc2"),
            itemQty,
            JB.Loc("button_label_keep_hero"),
            itemIcon,
            JB.Loc("button_label_sell"),
            this,
            "SellHeroConfirmed");
    }

    public void SellHeroConfirmed()
    {
        // DidCancel must be set before Cleanup, so HandleFlyup shows the sale instead of the hero.
        DidCancel = true;
        Message.Cancel();
        JB.OnFrameEnd(Cleanup);
    }

    public void Cleanup()
    {
        // The flyup must come first, because the parent then destroys this row, either directly or
        // by rebuilding the list.
        HandleFlyup();
        ParentPopup.HandleMessageClaimed(this, Message.DidDirty);
    }
}
