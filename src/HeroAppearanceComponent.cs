using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hero looks (template "e_character_appearance"): the colours of each named hair colour, as hex.
/// </summary>
public class HeroAppearanceComponent : BaseComponent
{
	public Dictionary<string, List<string>> HairColors;

	/// <summary>
	/// The colours of a named hair colour; an unknown name is read as comma-separated hex.
	/// </summary>
	public List<Color> ConvertHairColor(string hairColor)
	{
		List<string> hex;
		if (this.HairColors == null || !this.HairColors.TryGetValue(hairColor, out hex))
		{
			hex = new List<string>(hairColor.Split(','));
		}
		return hex.ConvertAll(value => Util.HexToColor(value.Trim()));
	}
}
