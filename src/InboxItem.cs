/*
 * Represents one message in the player's inbox, built from a server dictionary by
 * LoadFromServerData, and carries out claiming or cancelling it. Claim first calls CanClaim, which
 * chooses a resource-cap or population-cap check by MessageType and shows an error flyup when the
 * check fails. It then either applies the grant locally and queues a ClaimInboxItemTransaction, or
 * hands off to the UI item when RequiresBlockingClaim is true. Cancel queues a
 * CancelInboxItemTransaction instead. Claim and Cancel each set a flag that blocks any later claim
 * or cancel, remove the item from ServiceLocator.Inbox.CurrentItems and resync the town HUD if one
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InboxItem
{
    /// <summary>
    /// These values are matched against MessageType to choose the claim, cancel and check paths.
    /// CanClaim returns false for any other type.
    /// </summary>
    public const string INBOX_ITEM_HERO = "HeroGrant";
    public const string INBOX_ITEM_RESOURCE = "ResourceGrant";
    public const string INBOX_ITEM_EVENT = "EventGrant";

    public string MessageId;
    public string MessageType;
    public bool IsAdminMessage = false;
    public int Priority;
    public EntityPersistentData Hero;
    public long SentOn;
    public string SentFrom;
    /// <summary>
    /// ClaimEvent sets this whenever it adds at least one new inbox item. Nothing in this class
    /// clears it.
    /// </summary>
    public bool DidDirty;

    // query props
    protected bool IsClaiming = false;
    /// <summary>
    /// Together with IsClaiming, this makes claim and cancel one-shot. Once either flag is set,
    /// CanClaim and CanCancel both return false for the rest of the item's life.
    /// </summary>
    protected bool IsCancelling = false;

    /// <summary>
    /// Maps a reward key ("Hero" or a resource name) to the MessageId of the inbox item that
    /// ClaimEvent created for it. Only ClaimEvent fills it, and it is sent along with the claim
    /// transaction.
    /// </summary>
    protected Dictionary<string, string> NewItems;

    /// <summary>
    /// For resource grants this holds "Resource" and "Quantity". For event grants, every key other
    /// than EventTitle, EventRank and EventIcon is a resource name mapped to a quantity.
    /// </summary>
    public Dictionary<string, object> Args;
    public List<string> Assets;

/**
    * Create an InboxItem and populate it with server Data
    * @method LoadFromServerData
    * @static
    * @param  {Dictionary<string,object>} data
    */
    public static InboxItem LoadFromServerData(Dictionary<string, object> data)
    {
        // Every key is optional, and a missing key leaves its field at the default (null, 0 or
        // false).
        var newItem = new InboxItem();

        if (data.ContainsKey("MessageId"))
        {
            newItem.MessageId = data["MessageId"] as string;
        }
        if (data.ContainsKey("MessageType"))
        {
            newItem.MessageType = data["MessageType"] as string;
        }
        if (data.ContainsKey("IsAdminMessage"))
        {
            newItem.IsAdminMessage = Convert.ToBoolean(data["IsAdminMessage"]);
        }
        if (data.ContainsKey("Priority"))
        {
            newItem.Priority = Convert.ToInt32(data["Priority"]);
        }
        if (data.ContainsKey("Hero"))
        {
            // The hero entry must contain Name, PersistentData and InstanceId, or the indexer
            // throws KeyNotFoundException. Name becomes the template id.
            Dictionary<string, object> heroData = data["Hero"] as Dictionary<string, object>;
            EntityPersistentData hero = new EntityPersistentData();;
            hero.EntityTemplateId = heroData["Name"].ToString();
            hero.Load(heroData["PersistentData"] as Dictionary<string, object>);
            hero.EntityId = heroData["InstanceId"] as string;
            newItem.Hero = hero;
        }
        if (data.ContainsKey("SentOn"))
        {
            newItem.SentOn = Convert.ToInt64(data["SentOn"]);
        }
        if (data.ContainsKey("SentFrom"))
        {
            newItem.SentFrom = data["SentFrom"] as string;
        }

        if (data.ContainsKey("Args"))
        {
            newItem.Args = data["Args"] as Dictionary<string, object>;
        }

        if (data.ContainsKey("Assets"))
        {
            // Each asset entry is stored as its ToString form.
            List<object> assetData = data["Assets"] as List<object>;
            newItem.Assets = new List<string>();
            foreach ( var asset in assetData )
            {
                newItem.Assets.Add( asset.ToString() );
            }
        }

        return newItem;
    }

    /// <summary>
    /// Hero grants first fire the hero template's "OnSell" trigger through CancelHero. Other types
    /// only queue the server cancellation.
    /// </summary>
    public void Cancel()
    {
        if(this.CanCancel() == true)
        {
            this.IsCancelling = true;
            switch(this.MessageType)
            {
                case InboxItem.INBOX_ITEM_HERO:
                    this.CancelHero();
                    break;
            }

            CancelInboxItemTransaction t = new CancelInboxItemTransaction(this.MessageId);
            t.queue();

            // The item is removed locally before the queued transaction has run, so the HUD sync
            // below already sees the smaller list.
            ServiceLocator.Inbox.CurrentItems.Remove(this);

            if(ServiceLocator.UIManager.TownHUD != null)
            {
                ServiceLocator.UIManager.TownHUD.SyncHUD(false);
            }
        }
    }

    public bool CanCancel()
    {
        if(this.IsClaiming) return false;
        if(this.IsCancelling) return false;

        return true;
    }

    public bool RequiresBlockingClaim
    {
        get
        {
            bool output = false;

            // Returns true only for resource grants whose template has a ShopComponent, a
            // TriggerComponent and a ShopItemConfigurationComponent, plus at least one "OnSuccess"
            // trigger. Any missing piece gives false. Args must contain "Resource", and that name
            // must resolve to a template.
            if(this.MessageType == InboxItem.INBOX_ITEM_RESOURCE)
            {
                string resourceString = this.Args["Resource"] as string;
                var resourceEntity = ServiceLocator.EntityTemplates.getEntityTemplateByName(resourceString, false);
                TriggerComponent triggerComponent = resourceEntity.GetComponent<TriggerComponent>();
                ShopComponent shopComponent = resourceEntity.GetComponent<ShopComponent>();
                ShopItemConfigurationComponent shopItemConfigurationComponent = resourceEntity.GetComponent<ShopItemConfigurationComponent>();

                // if it has the shopcomponent it needs a consumption
                // if it has a triggerCompont with openchest we want to drive to an ui
                // if it has a shop item configuration component it needs user input
                if(shopComponent != null && triggerComponent != null && shopItemConfigurationComponent != null && triggerComponent.GetTriggersByKey("OnSuccess") != null && triggerComponent.GetTriggersByKey("OnSuccess").Length > 0)
                {
                    output = true;
                }
            }
            return output;
        }
    }

    /// <summary>
    /// For a blocking claim, no grant is applied and no claim transaction is queued here;
    /// item.BeginOpen takes over. The item is still removed from CurrentItems in both cases.
    /// </summary>
    public void Claim(InboxUIItem item)
    {
        if(this.CanClaim() == true)
        {
            this.IsClaiming = true;
            if(this.RequiresBlockingClaim == false)
            {
                switch(this.MessageType)
                {
                    case InboxItem.INBOX_ITEM_EVENT:
                        this.ClaimEvent();
                        break;
                    case InboxItem.INBOX_ITEM_RESOURCE:
                        this.ClaimResource();
                        break;
                    case InboxItem.INBOX_ITEM_HERO:
                        this.ClaimHero();
                        break;
                }
                // Only ClaimEvent fills NewItems, so the reward-to-message map sent here comes
                // from an event claim.
                ClaimInboxItemTransaction t1 = new ClaimInboxItemTransaction(this.MessageId, this.NewItems);
                t1.queue();
            }
            else
            {
                item.BeginOpen();
            }

            ServiceLocator.Inbox.CurrentItems.Remove(this);

            if(ServiceLocator.UIManager.TownHUD != null)
            {
                ServiceLocator.UIManager.TownHUD.SyncHUD(false);
            }
        }
    }

    public void CancelHero()
    {
        GameObject hq = ServiceLocator.EntityTemplates.getEntityTemplateByName(this.Hero.EntityTemplateId, false);
        Dictionary<string, object> args = new Dictionary<string, object>();
        args["heroData"] = this.Hero;
        ServiceLocator.TriggerManager.HandleTrigger(hq, "OnSell", args);
    }

    public bool CanClaim()
    {
        if(this.IsClaiming == true) return false;
        if(this.IsCancelling == true) return false;

        // An event grant that carries a hero is gated by the population cap. The event's resource
        // rewards are not checked here, because each becomes its own resource item that is checked
        // when it is claimed.
        switch(this.MessageType)
        {
            case InboxItem.INBOX_ITEM_EVENT:
                if(this.Hero != null)
                {
                    return this.CanClaimHero();
                }
                return true;
            case InboxItem.INBOX_ITEM_RESOURCE:
                return this.CanClaimResource();
            case InboxItem.INBOX_ITEM_HERO:
                return this.CanClaimHero();
        }

        return false;
    }

    /// <summary>
    /// Only resources whose ResourceComponent names a MaxQuantityResource are capped, and the cap
    /// is the player's current value of that other resource. Example: holding 500 against a cap
    /// value of 500 gives 500 &gt;= 500, so a flyup is shown and false is returned. The incoming
    /// quantity is not added before the comparison.
    /// </summary>
    public bool CanClaimResource()
    {
        string resourceKey = Args["Resource"] as string;
        double currentQty = GameState.Player.GetResourceValue(resourceKey);

        var resource = ServiceLocator.EntityTemplates.getEntityTemplateByName(resourceKey, false);

        // Max quantity check
        ResourceComponent resourceComponent = resource.GetComponent<ResourceComponent>();
        if (!string.IsNullOrEmpty(resourceComponent.MaxQuantityResource))
        {
            double maxQuantity = GameState.Player.GetResourceValue(resourceComponent.MaxQuantityResource);

            // The flyup key is always "error_at_cap_" followed by the resource key, whichever
            // branch runs.
            if (currentQty >= maxQuantity)
            {
                if(resourceKey == "e_resource_coin")
                {
                    if (GameState.Map.HasBuilding("e_building_coinvault_base"))
                    {
                        ServiceLocator.UIManager.ShowFlyupText(JB.Loc("error_at_cap_" + resourceKey), FlyupTextBehavior.ERROR, "FlyupText");
                    }
                    else
                    {
                        ServiceLocator.UIManager.ShowFlyupText(JB.Loc("error_at_cap_" + resourceKey), FlyupTextBehavior.ERROR, "FlyupText");
                    }
                }
                else if(resourceKey == "e_resource_upgradematerials")
                {
                    if (GameState.Map.HasBuilding("e_building_upgradematerialvault_base"))
                    {
                        ServiceLocator.UIManager.ShowFlyupText(JB.Loc("error_at_cap_" + resourceKey), FlyupTextBehavior.ERROR, "FlyupText");
                    }
                    else
                    {
                        ServiceLocator.UIManager.ShowFlyupText(JB.Loc("error_at_cap_" + resourceKey), FlyupTextBehavior.ERROR, "FlyupText");
                    }
                }
                else if(resourceKey == "e_resource_food")
                {
                    if (GameState.Map.HasBuilding("e_building_foodcapacity_base"))
                    {
                        ServiceLocator.UIManager.ShowFlyupText(JB.Loc("error_at_cap_" + resourceKey), FlyupTextBehavior.ERROR, "FlyupText");
                    }
                    else
                    {
                        ServiceLocator.UIManager.ShowFlyupText(JB.Loc("error_at_cap_" + resourceKey), FlyupTextBehavior.ERROR, "FlyupText");
                    }
                }
                else
                {
                    ServiceLocator.UIManager.ShowFlyupText(JB.Loc("error_at_cap_" + resourceKey), FlyupTextBehavior.ERROR, "FlyupText");
                }

                return false;
            }
        }


        return true;
    }

    public bool CanClaimHero()
    {
        // Shows the "recruitment_max_heroes" flyup and refuses the claim while the player is at
        // the hero population cap.
        if(GameState.Player.IsAtPopulationCap)
        {
            ServiceLocator.UIManager.ShowFlyupText(JB.Loc("recruitment_max_heroes"), FlyupTextBehavior.ERROR, "FlyupText");
            return false;
        }

        return true;
    }

    /// <summary>
    /// The quantity is granted as a double but cast to int for the stats and event tracking calls.
    /// For example, 2.7 is granted in full but tracked as 2.
    /// </summary>
    public void ClaimResource()
    {
        string resource = Args["Resource"] as string;
        double quantity = System.Convert.ToDouble(Args["Quantity"]);

        GameState.Player.GrantResource(resource, quantity);
        // A premium currency grant is also recorded as a purchase of one unit, tagged "admin" or
        // "inbox" according to IsAdminMessage.
        if(resource == "e_resource_premium")
        {
            if(this.IsAdminMessage == true)
            {
                ServiceLocator.Stats.Purchase(resource, "admin", 1, (int)quantity, "admin");
            }
            else
            {
                ServiceLocator.Stats.Purchase(resource, "inbox", 1, (int)quantity, "inbox");
            }
        }

        ServiceLocator.EventManager.Track(resource, (int)quantity, "Inbox");
    }

    public void ClaimHero()
    {
        // Defensive power is measured before and after the hero is stored in Heroes, where it
        // replaces any entry with the same EntityId. Only a positive gain is tracked: for example,
        // 120 rising to 135 tracks 15 as "e_resource_power".
        int startDefensivePower = GameState.Player.GetDefensivePower();
        GameState.Player.Heroes[this.Hero.EntityId] = this.Hero;
        int newDefensivePower = GameState.Player.GetDefensivePower();
        if(newDefensivePower - startDefensivePower > 0)
        {
            ServiceLocator.EventManager.Track("e_resource_power", newDefensivePower - startDefensivePower, string.Empty);
        }
    }

    public void ClaimEvent()
    {
        // Turns the event's rewards into new inbox items instead of granting them directly. The
        // hero becomes one hero item with priority 2, and each remaining Args entry becomes a
        // resource item with priority 1.
        this.NewItems = new Dictionary<string, string>();
        //make some inbox item from the contents of this event resource
        if(this.Hero != null && !string.IsNullOrEmpty(this.Hero.EntityTemplateId))
        {
            InboxItem item = new InboxItem();
            item.Args = new Dictionary<string, object>();
            item.Hero = this.Hero;
            item.MessageId = System.Guid.NewGuid().ToString();
            item.MessageType = INBOX_ITEM_HERO;
            item.Priority = 2;
            // SentOn is the game time divided by 1000, with the fraction dropped by the cast to
            // long.
            item.SentOn = (long)(ServiceLocator.time.gameTime / 1000d);
            NewItems["Hero"] = item.MessageId;
            ServiceLocator.Inbox.AddInboxItem(item);

            this.DidDirty = true;
        }

        foreach(KeyValuePair<string, object> arg in this.Args)
        {
            // These three keys describe the event itself. Every other key is treated as a resource
            // name whose value is the quantity.
            if(arg.Key != "EventTitle" && arg.Key != "EventRank" && arg.Key != "EventIcon")
            {
                // Convert.ToInt32 throws on a value that is not numeric, so every reward value
                // must be numeric.
                int qty = Convert.ToInt32(arg.Value);

                InboxItem item = new InboxItem();
                item.Args = new Dictionary<string, object>();
                item.Args["Resource"] = arg.Key;
                item.Args["Quantity"] = arg.Value;
                item.MessageId = System.Guid.NewGuid().ToString();
                item.MessageType = INBOX_ITEM_RESOURCE;
                item.Priority = 1;
                item.SentOn = (long)(ServiceLocator.time.gameTime / 1000d);
                NewItems[arg.Key] = item.MessageId;

                ServiceLocator.Inbox.AddInboxItem(item);

                this.DidDirty = true;
            }
        }
    }
}
