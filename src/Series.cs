using System;

// CV-5815
// The CSV for CV-5815 included the series IDs of the plot vaults (coins,mats,food), but the those IDs came
// out atop not having a valid number at the end. So we need a method to pull th series ID out. This might be
// useful in the future....
// CV-8522
// Refactored to use better method.

public class Series
{
    /// <summary>
    /// Returns the id minus its trailing numeric part, or an empty string when there is none.
    /// </summary>
    public static string GetSeriesId(string entityTemplateId)
    {
		try
		{
			// the id is a underscore separated value string. To get the series id 
			// we just grab the last value in that string and verify it is a number.
			// if it is a number it is a series. if it isn't, it isn't a series so we ignore it

			var parts = entityTemplateId.Split('_');
			// For "e_hero_12" the end is "12" and the result is "e_hero"; for "e_hero_gold" it is
			// empty.
			var end = parts[parts.Length-1];
			var num = 0;
			if (int.TryParse(end, out num))
			{
				// Replace removes every occurrence of "_12", not only the trailing one.
				return entityTemplateId.Replace("_"+end, string.Empty);
			}
			return string.Empty;
		}
		catch(Exception) 
		{
			// Covers a null id, whose Split call throws.
			return string.Empty;
		}
    }

    public const string FOOD_VAULT = "e_building_foodcapacity";
    public const string COIN_VAULT = "e_building_coinvault";
    public const string WAREHOUSE = "e_building_upgradematerialvault";

}
