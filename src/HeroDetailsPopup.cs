using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One hero's name, level, stats and gear slots, paged through a list of heroes. As the popup
/// shown for a hero it names the hero too (its NameButton opens NameHeroPopup). A gear slot opens
/// the GearStatsPanel of the gear it takes, which hands gear equipped into the slot back to it.
/// </summary>
public class HeroDetailsPopup : RecruitSuccessPopup
{
	public UILabel StatsLabel;
	public UIButton[] GearSlots;

	protected string heroId;
	protected List<string> heroIds;

	public void Init(string heroId, List<string> heroIds, bool readOnly)
	{
		this.heroId = heroId;
		this.heroIds = heroIds;
		for (int i = 0; i < this.GearSlots.Length; i++)
		{
			int slot = i;
			EventDelegate.Set(this.GearSlots[i].onClick, () => this.OnGearSlotClick(slot));
		}
		this.SyncPopup();
		ServiceLocator.UIManager.OnPopupReady(this);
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

	// Slot i takes the i-th gear item of the game's data.
	protected static string GearForSlot(int slot)
	{
		List<GameObject> items = ServiceLocator.EntityTemplates.Index.GetEntitiesByTag("item");
		return slot < items.Count ? items[slot].GetEntityTemplateId() : null;
	}

	public void OnGearSlotClick(int slot)
	{
		string gear = GearForSlot(slot);
		if (gear != null)
		{
			GearStatsPanel panel = ServiceLocator.UIManager.OpenPopupImmediate<GearStatsPanel>("GearStatsPanel", true);
			panel.Init(gear, this.heroId, slot, this);
		}
	}

	public override void Refresh()
	{
		this.SyncPopup();
	}

	// The hero list behind shows the heroes as they are now.
	public override void Cleanup()
	{
		YourHeroesPopup roster = ServiceLocator.UIManager.GetPopup<YourHeroesPopup>();
		if (roster != null)
		{
			roster.RefreshPanels();
		}
		base.Cleanup();
	}

	public void SyncPopup()
	{
		EntityPersistentData hero = GameState.Player.Heroes[this.heroId];
		this.hero = hero;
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
		// A slot shows the gear the hero wears in it, else the gear it takes; a hero saved without
		// gear gets its empty slots.
		for (int i = 0; i < this.GearSlots.Length; i++)
		{
			if (i >= hero.Stats.CurrentEquipment.Count)
			{
				hero.Stats.CurrentEquipment.Add(string.Empty);
			}
			string worn = hero.Stats.CurrentEquipment[i];
			string gear = string.IsNullOrEmpty(worn) ? GearForSlot(i) : worn;
			this.GearSlots[i].GetComponent<UILabel>().text = gear == null ? string.Empty : JB.Loc(gear, "Items") + (string.IsNullOrEmpty(worn) ? string.Empty : " (" + JB.Loc("equipped") + ")");
		}
	}
}
