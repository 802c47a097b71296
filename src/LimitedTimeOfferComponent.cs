/*
 * Carries one limited-time offer's configuration, filled from a component data dictionary by
 * InitializeComponent, and derives display text and prices from it. Each text property returns its
 * override field when that field is non-empty, otherwise a string localized from the Resources
 * table under the entity template id plus a suffix. IAP and UsualIAP look up the linked Android
 * product ids among ServiceLocator.IAP's available purchases, and DiscountText compares their
 * DefaultMSRP values. Surfacing state lives in public fields, which
 * GetRemainingSurfaceTimeInSeconds reads against projected server time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class LimitedTimeOfferComponent : BaseComponent
{
	// - Properties ----------------------------------------------------------------

    // LTO surfacing row
	public List<LimitedTimeOfferComponent.LTOBundledItem> Contents;
	public string Type;
	public string Event;
	/// <summary>
	/// A percentage off the usual price: GetOfferUsualPrice treats 25 as paying 75% of it, and does
	/// nothing when the value is zero or below.
	/// </summary>
	public double DiscountPercentage;
	public int SurfacingPriority;
	public RequirementCollection Requirements;
	public bool HideWhenPurchased;
	public double InitialSurfaceTime;
	public double ResurfaceTime;
	public double SurfaceDuration;
	public string SurfaceShowType;
	public bool IsSurfaced;
	public double LastSurfaceDateInMS;
	public List<LimitedTimeOfferComponent.SurfacingLocationData> SurfacingLocations;
	private Dictionary<string, string> m_surfacingSpriteNames;

    public Dictionary<string, string> SurfacingSpriteNames
    {
        get {
            // The map is built once, so locations added to SurfacingLocations after the first read
            // are not picked up. With no locations the map stays empty.
            if (m_surfacingSpriteNames == null)
            {
                m_surfacingSpriteNames = new Dictionary<string, string>() ;

                if (SurfacingLocations != null)
                foreach(SurfacingLocationData data in SurfacingLocations)
                {
                    // A repeated Location keeps the sprite of its last entry.
                    m_surfacingSpriteNames[data.Location] = data.SpriteName;
                }
            }

            return m_surfacingSpriteNames;
        }
    }

	public const string PRESENTATION_TOWNPOPUP = "town_popup";
	public const string PRESENTATION_TOWNHUD = "town_hud";
	public const string PRESENTATION_STOREFRONT = "shop_storefront";
	public const string PRESENTATION_SHOP_TREASURES = "shop_treasures";

	public const string SHOW_TYPE_ALWAYS_SHOW = "always_show";
	public const string SHOW_TYPE_SHOW_ONCE = "show_once";

    public string NameOverride;
    public string TitleOverride;
    public string DescriptionOverride;
    public string CTAOverride;
    public string DiscountOverride;
    public string AssetBundle;
    public int NumTimesSeenThisSession;
    public bool HasBeenPurchasedThisSession;

    // LTO Definition Row
    public List<string> DisabledShopItems;

    /// <summary>
    /// Resolves to the Android id on every platform; the parsed iOS id is not read by these
    /// properties.
    /// </summary>
    public string LinkedIap
    {
        get {
            return AndroidLinkedIapId;
        }
    }

    public InAppPurchaseComponent IAP
    {
        get {
            InAppPurchaseComponent iap = null;
            List<InAppPurchaseComponent> available = ServiceLocator.IAP.GetAvailablePurchases();

            // Every match overwrites iap, so the last matching purchase wins; the result is null
            // when no available purchase has that id.
            foreach (InAppPurchaseComponent imat in available)
            {
                if (imat.GetEntityTemplateId() == this.LinkedIap)
                {
                    iap = imat;
                }
            }

            return iap;
        }
    }

    public InAppPurchaseComponent UsualIAP
    {
        get {
            InAppPurchaseComponent iap = null;
            List<InAppPurchaseComponent> available = ServiceLocator.IAP.GetAvailablePurchases();

            foreach (InAppPurchaseComponent imat in available)
            {
                if (imat.GetEntityTemplateId() == this.LinkedUsualIap)
                {
                    iap = imat;
                }
            }

            return iap;
        }
    }

	public string iOSLinkedIapId;
	public string AndroidLinkedIapId;
	public string iOSLinkedUsualIapId;
	public string AndroidLinkedUsualIapId;
    public string LinkedUsualIap
    {
        get
        {
            return AndroidLinkedUsualIapId;
        }
    }

    public int SecondsRemaining {
        get
        {
            return -1;
        }
    }

    public bool CanBePurchased
    {
        get {
            return Requirements.Check("Purchase").Success;
        }
    }

    /// <summary>
    /// For template id "lto_a" with no override, this looks up "lto_a_Title" in Resources; the
    /// other text properties differ only in their suffix.
    /// </summary>
    public string LtoName {
        get {
            if (!string.IsNullOrEmpty(NameOverride))
            {
                return NameOverride;
            }
            else
            {
                return JB.Loc(this.GetEntityTemplateId() + "_Title" , "Resources");
            }
        }
    }

    public string LtoTitle
    {
        get {
            if (!string.IsNullOrEmpty(TitleOverride))
            {
                return TitleOverride;
            }
            else
            {
                return JB.Loc(this.GetEntityTemplateId() + "_TitleLong", "Resources");
            }
        }
    }

    public string Description {
        get {
            if (!string.IsNullOrEmpty(DescriptionOverride))
            {
                return DescriptionOverride;
            }
            else
            {
                return JB.Loc(this.GetEntityTemplateId() + "_Description", "Resources");
            }
        }
    }

    public string CTA
    {
        get {
            if (!string.IsNullOrEmpty(CTAOverride))
            {
                return CTAOverride;
            }
            else
            {
                return JB.Loc(this.GetEntityTemplateId() + "_CTA", "Resources");
            }
        }
    }

    public string DiscountText
    {
        get {
            if (!string.IsNullOrEmpty(DiscountOverride))
            {
                return DiscountOverride;
            }

            InAppPurchaseComponent newCost = IAP;
            InAppPurchaseComponent oldCost = UsualIAP;

            // Both products must resolve and be different objects; otherwise no text is produced
            // and callers get null. The percentage comes from the MSRPs, not from
            // DiscountPercentage.
            if (newCost != null && oldCost != null && newCost != oldCost)
            {
                // A usual MSRP of 10 and an offer MSRP of 7.5 give floor(100 * 2.5 / 10) = 25,
                // which is passed as discountAmount.
                float discountPct = Mathf.Floor(100f * (((float)oldCost.DefaultMSRP - (float)newCost.DefaultMSRP) / (float)oldCost.DefaultMSRP));

                return JB.LocWithParams("lto_discount", Hash.Create("discountAmount", discountPct.ToString()));
            }

            return null;
        }
    }

    /// <summary>
    /// Each field is set only when its key is present, so missing keys leave the defaults in place.
    /// LinkedIAP and UsualIAP are nested dictionaries with optional IOS and Android keys. Every
    /// Contents entry must carry EntityTemplateId, Quantity and BackgroundColor, because they are
    /// read without a key check. Params are flattened into alternating key and value strings, and
    /// non-dictionary entries are skipped.
    /// </summary>
    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {
        base.InitializeComponent(entityName, componentData);

        if (componentData != null)
        {
            if (componentData.ContainsKey("Type"))
            {
                Type = componentData["Type"] as string;
            }

            if (componentData.ContainsKey("Event"))
            {
                Event = componentData["Event"] as string;
            }

            if (componentData.ContainsKey("LinkedIAP"))
            {
                var linkedIAP = componentData["LinkedIAP"] as Dictionary<string, object>;

                if (linkedIAP != null)
                {
                    if (linkedIAP.ContainsKey("IOS"))
                    {
                        iOSLinkedIapId = Convert.ToString(linkedIAP["IOS"]);
                    }
                    if (linkedIAP.ContainsKey("Android"))
                    {
                        AndroidLinkedIapId = Convert.ToString(linkedIAP["Android"]);
                    }
                }
            }

            if (componentData.ContainsKey("UsualIAP"))
            {
                var linkedIAP = componentData["UsualIAP"] as Dictionary<string, object>;

                if (linkedIAP != null)
                {
                    if (linkedIAP.ContainsKey("IOS"))
                    {
                        iOSLinkedUsualIapId = Convert.ToString(linkedIAP["IOS"]);
                    }
                    if (linkedIAP.ContainsKey("Android"))
                    {
                        AndroidLinkedUsualIapId = Convert.ToString(linkedIAP["Android"]);
                    }
                }
            }

            Contents = new List<LTOBundledItem>();
            if (componentData.ContainsKey("Contents"))
            {
                List<object> contentsArr = componentData["Contents"] as List<object>;

                foreach (object itemObj in contentsArr)
                {
                    var itemDict = itemObj as Dictionary<string, object>;

                    if (itemDict != null)
                    {
                        LTOBundledItem newEntry = new LTOBundledItem();
                        newEntry.EntityTemplateId = itemDict["EntityTemplateId"] as string;
                        newEntry.Quantity = Convert.ToInt32(itemDict["Quantity"]);
                        newEntry.BackgroundColor = itemDict["BackgroundColor"] as string;

                        if (itemDict.ContainsKey("DescriptionOverride"))
                        {
                            newEntry.DescriptionOverride = itemDict["DescriptionOverride"] as string;
                        }

                        if (itemDict.ContainsKey("Params"))
                        {
                            var paramDict = itemDict["Params"] as Dictionary<string, object>;

                            List<string> paramList = new List<string>();
                            foreach (var item in paramDict)
                            {
                                paramList.Add(item.Key);
                                paramList.Add(item.Value.ToString());
                            }

                            newEntry.ParamArray = paramList.ToArray();
                        }

                        Contents.Add(newEntry);
                    }
                }
            }

            if (componentData.ContainsKey("DiscountPercentage"))
            {
                DiscountPercentage = Convert.ToDouble(componentData["DiscountPercentage"]);
            }

            if (componentData.ContainsKey("Requirements"))
            {
                this.Requirements = new RequirementCollection();
                this.Requirements.Initialize(componentData["Requirements"] as Dictionary<string, object>);
            }

            if (componentData.ContainsKey("SurfacingPriority"))
            {
                SurfacingPriority = Convert.ToInt32(componentData["SurfacingPriority"]);
            }

            if (componentData.ContainsKey("HideWhenPurchased"))
            {
                HideWhenPurchased = Convert.ToBoolean(componentData["HideWhenPurchased"]);
            }

            if (componentData.ContainsKey("InitialSurfaceTime"))
            {
                InitialSurfaceTime = Convert.ToDouble(componentData["InitialSurfaceTime"]);
            }

            if (componentData.ContainsKey("ResurfaceTime"))
            {
                ResurfaceTime = Convert.ToDouble(componentData["ResurfaceTime"]);
            }

            if (componentData.ContainsKey("SurfaceDuration"))
            {
                SurfaceDuration = Convert.ToDouble(componentData["SurfaceDuration"]);
            }

            if (componentData.ContainsKey("SurfaceShowType"))
            {
                SurfaceShowType = Convert.ToString(componentData["SurfaceShowType"]);
            }

            if (componentData.ContainsKey("SurfacingLocations"))
            {
                SurfacingLocations = new List<SurfacingLocationData>();

                List<System.Object> surfacingLocations = componentData["SurfacingLocations"] as List<object>;
                if (surfacingLocations != null)
                {
                    foreach (object locObj in surfacingLocations)
                    {
                        var locDict = locObj as Dictionary<string, object>;

                        if (locDict != null)
                        {
                            SurfacingLocationData newLoc = new SurfacingLocationData();

                            if (locDict.ContainsKey("Location"))
                            {
                                newLoc.Location = locDict["Location"] as string;
                            }

                            if (locDict.ContainsKey("SpriteName"))
                            {
                                newLoc.SpriteName = locDict["SpriteName"] as string;
                            }

                            SurfacingLocations.Add(newLoc);
                        }
                    }
                }
            }

            if (componentData.ContainsKey("AssetBundle"))
            {
                AssetBundle = componentData["AssetBundle"] as string;
            }

            if (componentData.ContainsKey("DisabledShopItems"))
            {
                List<object> disabledItems = componentData["DisabledShopItems"] as List<object>;

                if (disabledItems != null)
                {
                    DisabledShopItems = new List<string>();

                    foreach (var item in disabledItems)
                    {
                        DisabledShopItems.Add(System.Convert.ToString(item));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Formats the time still left on the last TimeSinceInitialOfferRequirement in the "Purchase"
    /// set whose counter appears in LtoOfferHistory; the label is empty when nothing is pending.
    /// </summary>
    public string TimeLeftLabel
    {
        get {
            string timeLeft = string.Empty;

            RequirementSet purchaseRSet = Requirements.GetRequirementSetByName("Purchase");
            if (purchaseRSet != null)
            {
                for (int i = 0; i < purchaseRSet.Requirements.Length; i++)
                {
                    Requirement rPurchase = purchaseRSet.Requirements[i];
                    if (rPurchase.Type ==  "TimeSinceInitialOfferRequirement")
                    {
                        string offerName = rPurchase.CounterName;
                        if (GameState.Player.LtoOfferHistory.ContainsKey(offerName))
                        {
                            // gameTime is divided by 1000 to match the seconds in the history.
                            // Value 86400, a current time of 1,000,000 s and a recorded 950,000 s
                            // leave 86400 - 50000 = 36400 s.
                            double timeUntilAvailable = rPurchase.Value - ((double)ServiceLocator.time.gameTime / 1000d - GameState.Player.LtoOfferHistory[offerName]);
                            if (timeUntilAvailable > 0)
                            {
                                timeLeft = Util.FormatTime(timeUntilAvailable, true, false);
                            }
                        }
                    }
                }
            }

            return timeLeft;
        }
    }

    public double GetRemainingSurfaceTimeInSeconds()
    {
        // With a duration of 3600 s and a surfacing 600,000 ms ago, 3600 - 600 = 3000. The result
        // turns negative once the surfacing window has passed.
        return this.SurfaceDuration - ((double)ServiceLocator.time.projectedServerTimeInMilliseconds - this.LastSurfaceDateInMS) / 1000d;
    }

    /// <summary>
    /// Rebuilds the pre-discount price from the offer product's formatted price. The result is
    /// empty when there is no positive discount, no template, no formatted price or no text after
    /// the symbol.
    /// </summary>
    public string GetOfferUsualPrice()
    {
        if (DiscountPercentage > 0)
        {
            double scaleFactor = 1d / ((100d - DiscountPercentage) / 100d);

            GameObject iapTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(this.LinkedIap, false);
            if (iapTemplate != null)
            {
                InAppPurchaseComponent iapComponent = iapTemplate.GetComponent<InAppPurchaseComponent>();
                if (iapComponent != null && !string.IsNullOrEmpty(iapComponent.FormattedPrice))
                {
                    char currencySymbol = '$';

                    if (!string.IsNullOrEmpty(iapComponent.CurrencySymbol) 
                        && iapComponent.CurrencySymbol.ToCharArray() != null && iapComponent.CurrencySymbol.ToCharArray().Length > 0)
                    {
                        currencySymbol = iapComponent.CurrencySymbol.ToCharArray()[0];
                    }

                    // Splits on the symbol's first character, so "$4.99" yields "" and "4.99", and
                    // the amount is taken from the second part.
                    string[] priceNoSymbol = iapComponent.FormattedPrice.Split(currencySymbol);
                    if (priceNoSymbol.Length > 1)
                    {
                        double paidPrice = Convert.ToDouble(priceNoSymbol[1]);
                        // Rounds to a whole unit and subtracts a cent: at 25% off, 4.99 * 1.333 =
                        // 6.65, which rounds to 7 and gives 6.99.
                        double usualPrice = Math.Round(paidPrice * scaleFactor, MidpointRounding.AwayFromZero) - 0.01;
                        return iapComponent.CurrencySymbol + usualPrice.ToString("N2");
                    }
                }
            }
        }

        return string.Empty;
    }

	[Serializable]
	public class LTOBundledItem
	{
		public string EntityTemplateId;
		public string BackgroundColor;
		public int Quantity;
		public string DescriptionOverride;
		public string[] ParamArray;
		protected Dictionary<string, object> m_Parameters;


		/// <summary>
		/// Checks an override first, localized when Resources has it as a key and used raw
		/// otherwise. Next comes a hero description built from Params. The last fallback is the
		/// quantity and the friendly name, such as "x1,500 " plus the name.
		/// </summary>
		public string Description
		{
			get
			{
				if(!string.IsNullOrEmpty(DescriptionOverride))
				{
					if(JB.HasKey(DescriptionOverride, "Resources"))
						return JB.Loc(DescriptionOverride, "Resources");

					return DescriptionOverride;
				}

				if (HasParams) 
				{
					return Util.DescribeHero(EntityTemplateId, Params);
				}

				return "x" + Quantity.ToString("N0") + " " + JB.GetEntityFriendlyName(EntityTemplateId);
			}
		}

        public bool HasParams
        {
            get
            {
                return this.ParamArray != null && this.ParamArray.Length > 0;
            }
        }

        public Dictionary<string, object> Params
        {
            get {
                if (m_Parameters == null)
                {
                    m_Parameters = new Dictionary<string, object>();
                    if (ParamArray != null)
                    {
                        // ParamArray alternates key and value as InitializeComponent built it, so
                        // {"level", "5"} maps level to the string "5".
                        for (int i = 0; i < ParamArray.Length; i += 2)
                        {
                            m_Parameters[ParamArray[i]] = ParamArray[i + 1];
                        }
                    }
                }

                return m_Parameters;
            }
        }

        /// <summary>
        /// Unlike Description, the override is returned without a localization lookup, and the
        /// fallback has no quantity prefix.
        /// </summary>
        public string DescriptionSansQuantity {
            get {
                if (!string.IsNullOrEmpty(DescriptionOverride))
                {
                    return DescriptionOverride;
                }
                
                if (this.HasParams)
                {
                    return Util.DescribeHero(this.EntityTemplateId, this.Params);
                }

                return JB.GetEntityFriendlyName(this.EntityTemplateId);
            }
        }
	}

	[Serializable]
	public class SurfacingLocationData
	{
		public string Location;
		public string SpriteName;
	}
}
