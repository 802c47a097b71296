/*
 * Lists a chiclet for each hero the player has free in HeroGrid, where taps add or drop picks in
 * Picked, capped at HERO_COUNT, and Refresh shows the count. Start passes the picks to
 * RecruitmentManager.StartRecruiting, which checks and spends the building's Recruit requirements;
 * on failure a flyup explains why and the popup stays open.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The recruiting portal: the player picks two free heroes and starts a recruit at the building.
/// </summary>
public class RecruitmentPopup : PopupBehavior
{
	public const int HERO_COUNT = 2;

	public GameObject HeroGrid;
	public UILabel PickedLabel;
	public List<string> Picked = new List<string>();

	protected InteractionController ic;

	public void Setup(InteractionController controller)
	{
		this.ic = controller;
		foreach (string heroId in GameState.Player.Heroes.Keys)
		{
			if (GameState.Player.IsHeroAvailable(heroId))
			{
				GameObject chiclet = ServiceLocator.ResourceCache.FetchPrefabFromDisk("HeroChiclet");
				chiclet.name = heroId;
				this.HeroGrid.AddChild(chiclet);
				HeroChiclet hc = chiclet.GetComponent<HeroChiclet>();
				hc.Init(heroId);
				hc.AddButtonCallback(this, "OnHeroClicked");
			}
		}
		this.Refresh();
		ServiceLocator.UIManager.OnPopupReady(this);
	}

	public void Refresh()
	{
		this.PickedLabel.text = JB.LocWithParams("recruit_heroes_picked", Hash.Create("count", this.Picked.Count.ToString(), "max", HERO_COUNT.ToString()));
	}

	// A tap picks the hero, or drops it when already picked.
	public void OnHeroClicked(string heroId)
	{
		// Remove succeeds for a hero already picked, so that tap only drops it; with A and B
		// picked, tapping C changes nothing.
		if (!this.Picked.Remove(heroId) && this.Picked.Count < HERO_COUNT)
		{
			this.Picked.Add(heroId);
		}
		this.Refresh();
	}

	public void OnStartClicked()
	{
		// With fewer than two picks, StartRecruiting is never called, so nothing is spent, and the
		// flyup key follows that same count test.
		if (this.Picked.Count < HERO_COUNT || !ServiceLocator.RecruitmentManager.StartRecruiting(this.ic, this.Picked.ToArray()))
		{
			ServiceLocator.UIManager.ShowFlyupText(JB.Loc(this.Picked.Count < HERO_COUNT ? "recruit_pick_heroes" : "recruit_cannot_start"));
			return;
		}
		ServiceLocator.SoundManager.PlayClip("GM_Portal_Activated_01");
		this.ic.RefreshChildInteractions();
		this.Close();
	}
}
