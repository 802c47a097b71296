using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The heroes healing in one hospital, a slot each: a slot whose time is up discharges its hero,
/// rush heals the hero now for gems.
/// </summary>
public class HospitalPopup : PopupBehavior
{
	public UIGrid ScrollPanel;
	protected string hospitalEntityId;

	public void Setup(string hospitalId)
	{
		this.hospitalEntityId = hospitalId;
		foreach (string heroId in new List<string>(GameState.Map.Fixtures[hospitalId].Hospital.HospitalBeds.Keys))
		{
			GameObject slot = ServiceLocator.ResourceCache.FetchPrefabFromDisk("HospitalHealSlotItem");
			slot.name = "Patient_" + heroId;
			this.ScrollPanel.gameObject.AddChild(slot);
			slot.GetComponent<HospitalHealSlotItem>().Init(heroId, hospitalId, this);
		}
		this.ScrollPanel.Reposition();
		ServiceLocator.UIManager.OnPopupReady(this);
	}

	public void OnRushHero(string heroEntityId)
	{
		if (ServiceLocator.HospitalManager.RushPatient(heroEntityId, this.hospitalEntityId))
		{
			this.RemoveSlot(heroEntityId);
		}
		else
		{
			ServiceLocator.UIManager.ShowFlyupText(JB.Loc("not_enough_premium"), FlyupTextBehavior.ERROR);
		}
	}

	/// <summary>
	/// The hero's injury time is over: it leaves its bed.
	/// </summary>
	public void OnForceDischargeHero(string heroEntityId)
	{
		GameState.Player.Heroes[heroEntityId].Stats.InjuryDuration = 0;
		GameState.Map.Fixtures[this.hospitalEntityId].Hospital.HospitalBeds.Remove(heroEntityId);
		new HealHeroTransaction(this.hospitalEntityId, heroEntityId).queue();
		this.RemoveSlot(heroEntityId);
	}

	protected void RemoveSlot(string heroEntityId)
	{
		foreach (HospitalHealSlotItem slot in this.ScrollPanel.GetComponentsInChildren<HospitalHealSlotItem>())
		{
			if (slot.HeroEntityId == heroEntityId)
			{
				Destroy(slot.gameObject);
			}
		}
		this.ScrollPanel.Reposition();
	}
}
