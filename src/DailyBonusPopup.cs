/*
 * Builds the schedule text from the given elements, marking the entry at the manager's TodayIndex
 * with "> ", and shows today's bonus and the claim button only while CanClaimToday holds. A claim
 * goes through the manager, which grants and records the bonus; a flyup and a town HUD sync follow
 * only when something was granted, and the popup closes either way.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The daily bonus schedule, a line a day with today's marked, and the button to claim today's.
/// </summary>
public class DailyBonusPopup : PopupBehavior
{
	public UILabel ScheduleLabel;
	public UILabel TodayLabel;
	public GameObject ClaimButton;

	public void Setup(List<DailyBonusElement> elements)
	{
		int today = ServiceLocator.DailyBonusManager.TodayIndex();
		StringBuilder text = new StringBuilder();
		for (int i = 0; i < elements.Count; i++)
		{
			// Days are shown from 1, so index 0 reads as day 1.
			text.Append(i == today ? "> " : "  ").Append(JB.LocWithParams("daily_bonus_day", Hash.Create("day", (i + 1).ToString()))).Append(": ").Append(DailyBonusPopup.Describe(elements[i])).Append('\n');
		}
		this.ScheduleLabel.text = text.ToString().TrimEnd('\n');
		bool canClaim = ServiceLocator.DailyBonusManager.CanClaimToday();
		// Indexing by today relies on elements being the manager's schedule, which is nonempty
		// whenever canClaim holds.
		this.TodayLabel.text = canClaim ? DailyBonusPopup.Describe(elements[today]) : JB.Loc("daily_bonus_claimed");
		this.ClaimButton.SetActive(canClaim);
		ServiceLocator.UIManager.OnPopupReady(this);
	}

	protected static string Describe(DailyBonusElement element)
	{
		string name = JB.GetEntityFriendlyName(element.Key);
		return element.IsHero() ? JB.LocWithParams("daily_bonus_hero", Hash.Create("name", name, "level", element.Params.StartingLevel.ToString())) : element.Quantity.ToString("N0") + " " + name;
	}

	public void OnClaimClick()
	{
		DailyBonusElement claimed = ServiceLocator.DailyBonusManager.ClaimToday();
		if (claimed != null)
		{
			ServiceLocator.UIManager.ShowFlyupText(DailyBonusPopup.Describe(claimed));
			MapScene.SyncTownHUD();
		}
		this.Close();
	}
}
