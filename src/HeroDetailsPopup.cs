using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One hero's name, level and stats, paged through a list of heroes; the gear panel hands gear
/// equipped into a slot back to it.
/// </summary>
public class HeroDetailsPopup : PopupBehavior
{
	public UILabel NameLabel;
	public UILabel LevelLabel;
	public UILabel StatsLabel;

	protected string heroId;
	protected List<string> heroIds;

	public void Init(string heroId, List<string> heroIds, bool readOnly)
	{
		this.heroId = heroId;
		this.heroIds = heroIds;
		this.SyncPopup();
	}

	public void OnNextHero()
	{
		int index = (this.heroIds.IndexOf(this.heroId) + 1) % this.heroIds.Count;
		this.heroId = this.heroIds[index];
		this.SyncPopup();
	}

	// The gear panel has equipped it already.
	public void OnGearEquip(string gearId, int slot)
	{
		this.SyncPopup();
	}

	public void SyncPopup()
	{
		EntityPersistentData hero = GameState.Player.Heroes[this.heroId];
		this.NameLabel.text = hero.GetNameLabel();
		this.LevelLabel.text = hero.GetLevelLabel();
		List<string> lines = new List<string>();
		StatisticsComponent stats = ServiceLocator.EntityTemplates.getEntityTemplateByName(hero.EntityTemplateId).GetComponent<StatisticsComponent>();
		if (stats != null)
		{
			foreach (KeyValuePair<string, Dictionary<string, float>> stat in stats.GetAllStatsForDisplay(hero.Stats))
			{
				lines.Add(StatisticsComponent.StatFriendlyName(stat.Key) + ": " + (int)stat.Value["base"]);
			}
		}
		this.StatsLabel.text = string.Join("\n", lines.ToArray());
	}
}
