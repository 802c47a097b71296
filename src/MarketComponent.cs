/*
 * Models a purchasable market entry: Requirements gate visibility and purchase, and Costs hold the
 * price as a "Purchase" requirement set. Prices climb with a per-entity counter
 * "<name>_purchased", each cost being Value plus Increment times that count. When a
 * ResourceComponent on the same object reports a refill, ComputedCosts swaps in a cached
 * premium-currency RefillCosts. CostsMet, UnmetCosts and PremiumCurrencyRequired read those
 * computed costs, and DoCosts deducts them locally and advances the counters.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class MarketComponent : BaseComponent 
{
    public RequirementCollection Requirements;
    /// <summary>
    /// Expected to hold a "Purchase" set; GetMarketPurchaseValue reads its first requirement.
    /// </summary>
    public RequirementCollection Costs;

    public RequirementCollection DiscountRequirements;
    public List<Grant> DiscountGrants;

    public string MarketFrame;
    public string ParticleColor;

    public string RuneName;

    /// <summary>
    /// Requirements, Costs and DiscountRequirements are always non-null afterwards, empty when
    /// their keys are missing, so later lookups on them need no null check. componentData itself
    /// must not be null.
    /// </summary>
    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {
        this.Requirements = new RequirementCollection();

        if (componentData.ContainsKey("Requirements"))
        {
            this.Requirements.Initialize(componentData["Requirements"] as Dictionary<string, object>);
        }

        this.Costs = new RequirementCollection();

        if (componentData.ContainsKey("Costs"))
        {
            this.Costs.Initialize(componentData["Costs"] as Dictionary<string, object>);
        }

        if (componentData.ContainsKey("MarketFrame"))
        {
            MarketFrame = componentData["MarketFrame"] as string;
        }

        if (componentData.ContainsKey("ParticleColor"))
        {
            ParticleColor = componentData["ParticleColor"] as string;
        }

        if (componentData.ContainsKey("RuneName"))
        {
            RuneName = componentData["RuneName"] as string;
        }

        DiscountRequirements = new RequirementCollection();

        if (componentData.ContainsKey("DiscountRequirements"))
        {
            this.DiscountRequirements.Initialize(componentData["DiscountRequirements"] as Dictionary<string, object>);
        }
    }

    /// <summary>
    /// Starts from the collection's own check, then re-tests each resource requirement with a
    /// non-zero Increment against the scaled price. Value 100, Increment 50 and two purchases with
    /// "&gt;=" need at least 200. A CheckType not listed in the switch leaves that requirement
    /// false, which fails the whole result.
    /// </summary>
    public bool CostsMet
    {
        get
        {
            bool result = ComputedCosts.Check("Purchase").Success;
            RequirementSet purchaseSet = ComputedCosts.GetRequirementSetByName("Purchase");

            foreach (Requirement r in purchaseSet.Requirements)
            {
                if (r is ResourceRequirement && r.Increment != 0)
                {
                    bool purchaseRequirementCheck = false;
                    double currentResourceAmount = GameState.Player.GetResourceValue(r.CounterName);
                    // Removing the "(Clone)" suffix lets instantiated copies share the template's
                    // counter name.
                    double paidAmount = r.Increment * GameState.Player.GetCounterValue(this.name.Replace("(Clone)", string.Empty) + "_purchased");

                    switch(r.CheckType)
                    {
                        case ">":
                            purchaseRequirementCheck = currentResourceAmount > r.Value + paidAmount;
                        break;

                        case "<":
                            purchaseRequirementCheck = currentResourceAmount < r.Value + paidAmount;
                        break;

                        case "==":
                            purchaseRequirementCheck = currentResourceAmount == r.Value + paidAmount;
                        break;

                        case ">=":
                            purchaseRequirementCheck = currentResourceAmount >= r.Value + paidAmount;
                        break;

                        case "<=":
                            purchaseRequirementCheck = currentResourceAmount <= r.Value + paidAmount;
                        break;
                    }

                    result = result && purchaseRequirementCheck;
                }
            }

            return result;
        }
    }

    public RequirementCollection ComputedCosts
    {
        get
        {
            if (this.IsRefill)
            {
                return this.RefillCosts;
            }

            return Costs;
        }
    }

    public bool RequiresPremiumCurrency
    {
        get
        {
            return this.PremiumCurrencyRequired > 0;
        }
    }

    /// <summary>
    /// Zero when no cost names e_resource_premium; when several do, the last one wins. Each term is
    /// truncated: Value 10, Increment 2.5 and three purchases give 10 + 7 = 17.
    /// </summary>
    public int PremiumCurrencyRequired
    {
        get
        {
            int premiumCurrencyRequired = 0;
            RequirementCollection costs = ComputedCosts;
            RequirementSet purchaseSet = costs.GetRequirementSetByName("Purchase");

            foreach (Requirement r in purchaseSet.Requirements)
            {
                if (r.CounterName == "e_resource_premium")
                {
                    premiumCurrencyRequired =
                        (int)r.Value
                        + (int)(r.Increment * GameState.Player.GetCounterValue(this.name.Replace("(Clone)", string.Empty) + "_purchased"));
                }
            }

            return premiumCurrencyRequired;
        }
    }

    /// <summary>
    /// Built on first use and never rebuilt, so later changes to the refill amount or the purchase
    /// count do not alter the cached price.
    /// </summary>
    private RequirementCollection m_RefillCosts;

    public RequirementCollection RefillCosts
    {
        get
        {
            if (m_RefillCosts == null)
            {
                // Needs a ResourceComponent on this object; ComputedCosts only reaches here after
                // IsRefill has found one.
                Grant grant = this.gameObject.GetComponent<ResourceComponent>().RefillGrant;

                double resourceGranted = grant.RefillAmount;
                string resourceGrantedName = grant.EntityTemplateId;

                RequirementCollection collection = new RequirementCollection();

                RequirementSet requirementSet = new RequirementSet();
                requirementSet.RequirementName = "Purchase";
                requirementSet.Requirements = new Requirement[1];

                Requirement requirement = new Requirement();
                requirement.CheckType = "ResourceRequirement";

                int baseAmount = this.gameObject.GetComponent<ResourceComponent>().CurrentRefillAmount;
				
				int cost = 0;
                // Energy refills reuse the market price from Costs; any other resource asks the
                // premium currency manager for the gem cost of the base refill amount.
                if (resourceGrantedName == "e_resource_energy")
                {
                    cost = Convert.ToInt32(GetMarketPurchaseValue());
                }
                else
                {
                    cost = ServiceLocator.PremiumCurrencyManager.GetGemCostForResource(resourceGrantedName, baseAmount, false, false);
                }

                requirement.CounterName = "e_resource_premium";
                requirement.Type = "ResourceRequirement";
                requirement.CheckType = ">=";
                requirement.Value = cost;

                requirementSet.Requirements[0] = requirement;

                // The result holds one "Purchase" set with a single requirement: premium currency
                // >= cost.
                collection.RequirementsByName.Add(requirementSet);

                m_RefillCosts = collection;
            }

            return m_RefillCosts;
        }
    }

    public bool IsRefill
    {
        get
        {
            bool result = false;

            ResourceComponent resourceComponent = this.gameObject.GetComponent<ResourceComponent>();

            if (resourceComponent != null && resourceComponent.IsRefill)
            {
                result = true;
            }

            return result;
        }
    }

    /// <summary>
    /// Checks the "Visible" set, or "Purchase" when Visible is missing or empty, for
    /// CounterRequirement names containing "research", and drops the last underscore segment. For
    /// example, "research_fire_done" becomes "research_fire". The last match wins, and the result
    /// is null if there is none.
    /// </summary>
    public string DeduceResearchRequiredIfAny()
    {
        string result = null;

        if (Requirements != null)
        {
            RequirementSet visibleRequirement = Requirements.GetRequirementSetByName("Visible");
            if (visibleRequirement == null || visibleRequirement.Requirements.Length == 0)
            {
                visibleRequirement = Requirements.GetRequirementSetByName("Purchase");
            }

            if (visibleRequirement != null && visibleRequirement.Requirements.Length > 0)
            {
                for (int i = 0; i < visibleRequirement.Requirements.Length; i++)
                {
                    Requirement r = visibleRequirement.Requirements[i];
                    if (r.Type == "CounterRequirement" && r.CounterName.Contains("research"))
                    {
                        string[] splitStr = r.CounterName.Split('_');

                        string name = string.Empty;
                        for (int j = 0; j < splitStr.Length - 1; j++)
                        {
                            if (name != string.Empty)
                            {
                                name += "_";
                            }
                            name += splitStr[j];
                        }

                        result = name;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Maps each failing Purchase cost's counter name to its Delta; a repeated name keeps the later
    /// value.
    /// </summary>
    public Dictionary<string, double> UnmetCosts
    {
        get
        {
            Dictionary<string, double> result = new Dictionary<string, double>();

            RequirementSet cs = ComputedCosts.GetRequirementSetByName("Purchase");
            for (int i = 0; i < cs.Requirements.Length; i++)
            {
                Requirement r = cs.Requirements[i];
                if (!r.Check(null))
                {
                    result[r.CounterName] = r.Delta(null);
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Each cost is checked and deducted on its own, so when one is short the call returns false
    /// while the others are still deducted. Guild purchases use guild resources at the base Value
    /// and touch no counters.
    /// </summary>
    public bool DoCosts(bool isGuild = false)
	{
		bool result = true;
        RequirementSet serverRequirement = ComputedCosts.GetRequirementSetByName("Purchase");
        for(int i = 0; i<serverRequirement.Requirements.Length; i++)
        {
            string costName = serverRequirement.Requirements[i].CounterName;
            double costValue = serverRequirement.Requirements[i].Value;

			if(!isGuild)
				costValue += serverRequirement.Requirements[i].Increment * GameState.Player.GetCounterValue(this.name.Replace("(Clone)", string.Empty) + "_purchased");

			double availableAmount = isGuild ? GameState.Player.Guild.GetResourceValue(costName, true) : GameState.Player.GetResourceValue(costName, true);
			// Check if the player has sufficent amounts
			if(availableAmount >= costValue)
			{
				// Remove the amount of the cost.  This does not reflect changes
				// that the server may make, that change will not be known until
				// next update.
                if(isGuild)
                {
                    GameState.Player.Guild.GrantResource(costName, -1d * costValue);
                }
                else
                {
                    GameState.Player.GrantResource(costName, -1d * costValue);
                    // Incremented once per deducted cost, so with several costs each later one in
                    // this call is priced with the raised count.
                    GameState.Player.incrementCounter(this.name.Replace("(Clone)", string.Empty) + "_purchased");
                }

                GameObject resource = ServiceLocator.EntityTemplates.getEntityTemplateByName(costName, false);
                ResourceComponent rc = resource.GetComponent<ResourceComponent>();
                // Resources with relevant initial pricing also count discounted purchases under
                // "<cost>_purchased_discount".
                if (rc != null && rc.hasRelevantInitialPricing)
                {
                    //incrememnt a counter to track how many times the player has bought this resource at a discounted price
                    GameState.Player.incrementCounter(costName + "_purchased_discount");
                }

                // The logged cost is truncated to an int.
                ServiceLocator.Stats.Purchase(this.gameObject.GetEntityTemplateId(), costName, (int)(costValue), 1);
			}
			else
			{
				result = false;
			}
        }

		return result;
	}

    /// <summary>
    /// True when there are no "Purchase" requirements at all, otherwise the result of their check.
    /// </summary>
    public bool RequirementsMet
    {
        get
        {
            return !this.Requirements.HasRequirements("Purchase") || this.Requirements.Check("Purchase").Success;
        }
    }

    public bool VisibleRequirementsMet
    {
        get
        {
            return !this.Requirements.HasRequirements("Visible") || this.Requirements.Check("Visible").Success;
        }
    }

    /// <summary>
    /// Returns the Delta of the first TimestampRequirement in the "Visible" set, truncated to a
    /// long; -1 when there is none.
    /// </summary>
    public long VisibilityTimerSeconds()
    {
        if (Requirements.HasRequirements("Visible"))
        {
            Requirement[] visibleRequirements = Requirements.GetRequirementSetByName("Visible").Requirements;
            foreach (Requirement requirement in visibleRequirements)
            {
                if (requirement.Type == "TimestampRequirement")
                {
                    return (long)requirement.Delta(null);
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Both the scaled price and the purchase requirements must pass.
    /// </summary>
    public bool CanPurchase
    {
        get
        {
            return CostsMet && 
                RequirementsMet;
        }
    }

    /// <summary>
    /// Prices only the first "Purchase" cost from Costs, never RefillCosts, which is why
    /// RefillCosts can call it without recursion. Value 20, Increment 5 and three purchases give
    /// 35.
    /// </summary>
    public double GetMarketPurchaseValue()
    {
        Requirement purchase = Costs.GetRequirementSetByName("Purchase").Requirements[0];
        double purchaseValue = purchase.Value + (purchase.Increment * GameState.Player.GetCounterValue(this.name.Replace("(Clone)", string.Empty) + "_purchased"));
        return purchaseValue;
    }
}
