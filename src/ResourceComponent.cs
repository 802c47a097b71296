using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// This is the base implementation for all harvested resources.
/// </summary>
public class ResourceComponent : BaseComponent
{
    #region resource support constants
    public const string RESOURCE_ENERGY = "e_resource_energy";
    public const string RESOURCE_PVP_ENERGY = "e_resource_pvp_energy";
    public const string RESOURCE_PVP_ENERGY_PACK = "e_consumable_pvpenergypack";
    public const string RESOURCE_MANA_CAP = "e_resource_mana_capacity";
    public const string RESOURCE_XP = "e_resource_xp";
    public const string ACCOUNT_XP = "e_resource_accountxp";
    public const string RESOURCE_PVP_TROPHY = "e_resource_pvp_trophy";
    public const string RESOURCE_XPCRYSTAL = "e_resource_xp_crystal";
    public const string RESOURCE_XPCRYSTAL_CAP = "e_resource_xpcrystal_capacity";
    public const string RESOURCE_COINS = "e_resource_coin";
    public const string RESOURCE_MATERIALS = "e_resource_upgradematerials";
    public const string RESOURCE_MATERIALS_CAP = "e_resource_upgradematerials_capacity";
    public const string RESOURCE_FOOD = "e_resource_food";
    public const string RESOURCE_FOOD_CAP = "e_resource_food_capacity";
    public const string RESOURCE_BUILDERS = "e_resource_builders";
    public const string RESOURCE_WISP = "e_resource_wisp";
    public const string RESOURCE_BOUNTY = "e_resource_bounty";
    public const string RESOURCE_VALOR = "e_resource_pvp1_valor";
    public const string RESOURCE_COIN_CAP = "e_resource_coin_capacity";
    public const string RESOURCE_REALMONEY = "e_resource_realmoney";
    public const string RESOURCE_REALMONEY_CAP = "e_resource_realmoney_capacity";
    public const string RESOURCE_GEMS = "e_resource_premium";
    public const string RESOURCE_TIME_SECONDS = "e_resource_time_seconds";
    public const string RESOURCE_GEMS_CAP = "e_resource_gem_capacity";

    public const string RESOURCE_LOCATION_WALLET = "wallet";
    public const string RESOURCE_LOCATION_INVENTORY = "inventory";
    public const string RESOURCE_LOCATION_PROCEDURAL = "procedural";
    public const string RESOURCE_LOCATION_LEADERBOARD = "leaderboard";
    public const string RESOURCE_LOCATION_BUILDING_ENERGY = "buildingenergy";
    public const string RESOURCE_SHOP_ITEM = "shopitem";
    #endregion

    public int HealingValue;          // The amount for which a resource might heal.  
    public int HealingPercentage;     // The amount for which a resource might heal.  
    public int MinQuantity;           // The minimum total amount for which a resource might go to.  
    public string MinQuantityResource; // the entitytemplate associated with this min quantity

    public int MaxDailyConversions;

    public int MaxQuantity;    // The max total amount for which a resource might go to.  
    public int MaxRegenPerDay; // maximum that a resource can regenerate in a day, (for those resources that have a differnet cap vs a daily limit on regen)

    public bool LimitedRegen;
	public int Quantity;  // The initial amount of the resource that might be allocated on instantiation of the entity that contains this component.  
	public string MaxQuantityResource; // the entitytemplate associated with this max quantity


    public string Storage;       // The string name of associated storage component of this entity.  Used to setup an instance of that storage component for any entity that has this resource.  THis string will also be used to communicate the associated entity.
	public bool Premium;  // Whether or not this resc is premium, such as real money or game money (which right now is not premium).
	public int InitialValue;
    /// <summary>
    /// -1 appears to mean no regen-up-to limit is set.
    /// </summary>
    public int RegenUpTo = -1;

	public bool Regen;   // Normally for regenable resources.  But also for those not, due to existing code.
    public int RegenDurationSecondsBase;
    public double OverflowFactor;
	public int RegenDurationSecondsMin;
    public int RegenDurationSecondsMax;

    /// <summary>
    /// A value above zero turns on the discounted first-purchase rate. At -1 the discount never
    /// applies.
    /// </summary>
    public double InitialConversionRate=-1f;
	public double PremiumConversionRate;
    
    public bool TabledConversionRate;
    public string RegenDurationResource;
	public bool AutoOpen;
	public bool IgnoreCap;
	
	public string RelevantResearch;   // The searchable string associated with some valid research you could conduct to increase your resource collection ability.  

    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {
        base.InitializeComponent(entityName, componentData);
    }
	
	//
	// Accessors
	//
	public GameObject RegenDurationEntityTemplate
	{
		get
		{
            if (!string.IsNullOrEmpty(this.RegenDurationResource))
            {
                return ServiceLocator.EntityTemplates.getEntityTemplateByName(RegenDurationResource);
            }

            return null;
		}
	}


    public double getInitialValue()
    {
        return ServiceLocator.Experiments.getDoubleValue(gameObject.GetEntityTemplateId(), "initial_value", InitialValue);
    }

    /// <summary>
    ///  get the premium conversion rate.
    /// </summary>
    /// <returns></returns>
    public double getPremiumConversionRate()
    {
        // The discounted rate applies only while the "<template>_purchased_discount" counter is
        // zero or less. After the first discounted purchase raises it, the premium rate is used.
        if ((InitialConversionRate > 0) && (GameState.Player.GetCounterValue(gameObject.GetEntityTemplateId() + "_purchased_discount") <= 0))
        {
            // initial resource conversion rate experimentation
            return ServiceLocator.Experiments.getDoubleValue(gameObject.GetEntityTemplateId(), "initial_currency_conversion_rate", InitialConversionRate);
        }
        // The experiment service may override the configured rate, and the field value is the
        // fallback.
        return ServiceLocator.Experiments.getDoubleValue(gameObject.GetEntityTemplateId(), "premium_currency_conversion_rate",PremiumConversionRate);
    }


    /// <summary>
    /// Boolean indicating whether the initial resource conversion shoudl take place.  Under certain conditions, the user may never have
    /// made a purchase of a resource, and thus, never saw the discounted prices.  We should only see the disounted rates until the user
    /// actually reaches a certain threshold after which they become the regular rates.
    ///  
    /// i.e. 
    ///     discounted conversion rate timeframe:  + 7d   (if the player had never made a purchase, the discounted rate applies for the first 7 days of the game)
    /// -- AND I CHECK FOR players making purchases
    /// </summary>
    public bool hasRelevantInitialPricing
    {
        get {
            // This uses the same test as getPremiumConversionRate, so the flag and the returned
            // rate always agree.
            if ((InitialConversionRate > 0) && (GameState.Player.GetCounterValue(gameObject.GetEntityTemplateId()+"_purchased_discount") <= 0))
            {
                return true;
            }
            return false;
        }
    }

    public GameObject MaxQuantityEntityTemplate
    {
        get
        {
            // Unlike RegenDurationEntityTemplate, an empty string is not filtered out here and is
            // still looked up by name.
            if (this.MaxQuantityResource != null)
            {
				return ServiceLocator.EntityTemplates.getEntityTemplateByName(this.MaxQuantityResource);
            }
            return null;
        }
    }

    /// <summary>
    /// Consume one of value consumables, unless you are the only consumable
    /// </summary>
    public void Consume() { }
    public void Consume( string actorEntityTemplateId) { }
    public float GetConsumableAmount()
    {
        return 0f;
    }
    protected void CheckForRemoveConsumable(string consumableName) { }

    protected void RemoveConsumable(string consumableName)
    {
    }
    /// <summary>
    /// Returns amount that the Resource will be filled up if refill is attempted
    /// </summary>
    /// <returns>Amount that the resource will be filled</returns>
    public int CurrentRefillAmount
    {
        get
        {
            //return the resource refill amount given the current amount... 
            //doesn't take account of conversion rates, or maybe it should?
            Grant grant = this.RefillGrant;
            if (grant != null)
            {
                double refillAmount = grant.RefillAmount;
                string resourceKey = grant.EntityTemplateId;

                // RefillAmount is a fraction of the cap. For example, 0.5 of a cap of 120 gives a
                // refill of 60.
                int refill = (int)(refillAmount * GameState.Player.GetMaxValue(resourceKey));

                //if less than we want, will return the resource remaining -> if we got some resouces in between
                int space = (int)(GameState.Player.GetMaxValue(resourceKey) - GameState.Player.GetResourceValue(resourceKey));

                if (space < refill)
                {
                    return space;
                }
                return refill;
            }
            return 0;
        }
    }

    public bool HasConversionsAvailable
    {
        get
        {
            // A limit of zero or less means unlimited conversions per day.
            if (this.MaxDailyConversions > 0)
            {
                int conversions = (int)GameState.Player.GetDailyCounterValue(gameObject.GetEntityTemplateId() + "_conversions");

                if (conversions < this.MaxDailyConversions)
                {
                    return true;
                }
                return false;
            }
            return true;
        }
    }

    /*
     * Resources can be refilled - as such grants will be defined at the server level that will drive whether or not the resource is elgible
     * to be refilled.
     */
    public bool IsRefill
    {
        get { return RefillGrant != null; }
    }
    public Grant RefillGrant 
    {
        get 
        {
            // No grant is ever assigned, so IsRefill is always false and CurrentRefillAmount is
            // always 0.
            Grant refillGrant = null;
            
            return refillGrant;
        }
    }

    public GameObject MinQuantityEntityTemplate
    {
        get
        {
            if (this.MinQuantityResource != null)
            {
				return ServiceLocator.EntityTemplates.getEntityTemplateByName(this.MinQuantityResource);
            }
            return null;
        }
    }

}
