using UnityEngine;

/// <summary>
/// Prices resources in premium currency (gems) from each resource template's conversion rate.
/// Found as ServiceLocator.PremiumCurrencyManager.
/// </summary>
public class PremiumCurrencyManager
{
	/// <summary>
	/// Gems for baseAmount of the resource: the amount times the resource's conversion rate, rounded
	/// up (down with roundDown), at least one gem for any positive amount. ignoreInitialRate prices at
	/// the regular rate even while the first-purchase discount applies. An unknown resource is free.
	/// </summary>
	public int GetGemCostForResource(string resourceGrantedName, int baseAmount, bool roundDown = false, bool ignoreInitialRate = false)
	{
		if (baseAmount <= 0)
		{
			return 0;
		}
		GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(resourceGrantedName, true);
		ResourceComponent resource = template != null ? template.GetComponent<ResourceComponent>() : null;
		if (resource == null)
		{
			GameLog.error("No price for " + resourceGrantedName);
			return 0;
		}
		double rate = ignoreInitialRate ? resource.PremiumConversionRate : resource.getPremiumConversionRate();
		double cost = baseAmount * rate;
		return Mathf.Max(1, (int)(roundDown ? System.Math.Floor(cost) : System.Math.Ceiling(cost)));
	}
}
