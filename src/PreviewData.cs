/*
 * Builds a loot preview entry from a dictionary. A null dictionary yields an instance with default
 * values, and each field is copied only when its key is present.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PreviewData {
	public string LootTable;
	public int Quantity;
	public int Hidden;
	public string Rarity;
	public string Card;
	public string DropRate;
	public bool Guaranteed;

	public static PreviewData Create(Dictionary<string, object> data)
	{
		var d = new PreviewData();

		if (data != null) {
			if (data.ContainsKey("LootTable")) {
				d.LootTable = data["LootTable"] as string;
			}
			
			if (data.ContainsKey("Quantity")) {
				d.Quantity = Convert.ToInt32(data["Quantity"]);
			}

			if (data.ContainsKey("Hidden")) {
				d.Hidden = Convert.ToInt32(data["Hidden"]);
			}

			if (data.ContainsKey("Rarity")) {
				d.Rarity = data["Rarity"] as string;
			}

			if (data.ContainsKey("Card")) {
				d.Card = data["Card"] as string;
			}

			if (data.ContainsKey("DropRate")) {
				d.DropRate = data["DropRate"] as string;
			}

			if (data.ContainsKey("Guaranteed")) {
				// Guaranteed is read as an integer, so 1 or 2 become true and 0 or any negative
				// number becomes false.
				d.Guaranteed = Convert.ToInt32(data["Guaranteed"]) > 0;
			}
		}

		return d;
	}
}
