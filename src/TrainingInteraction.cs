/*
 * Fills the training entry text with the names of the building's residents, joined by commas; a
 * resident id that is not among the player's heroes is skipped.
 */
using System.Collections.Generic;

/// <summary>
/// Shows the heroes stationed at the training ground.
/// </summary>
public class TrainingInteraction : BaseInteraction
{
	public override string GetEntryText()
	{
		// No storage or no residents gives null instead of a text.
		if (this.Data.Storage == null || this.Data.Storage.Residents.Count == 0)
		{
			return null;
		}
		List<string> names = new List<string>();
		foreach (string heroId in this.Data.Storage.Residents)
		{
			EntityPersistentData hero;
			if (GameState.Player.Heroes.TryGetValue(heroId, out hero))
			{
				names.Add(hero.GetNameLabel());
			}
		}
		return JB.LocWithParams("interaction_training", Hash.Create("heroes", string.Join(", ", names.ToArray())));
	}
}
