using System.Collections.Generic;
using System.Text;

/// <summary>
/// Shows the daily bonus schedule: one line a day with what that day grants.
/// </summary>
public class DailyBonusPopup : PopupBehavior
{
	public UILabel Schedule;

	public void Setup(List<DailyBonusElement> elements)
	{
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < elements.Count; i++)
		{
			DailyBonusElement e = elements[i];
			sb.Append(i + 1).Append(": ").Append(e.Quantity).Append(" ").Append(JB.GetEntityFriendlyName(e.Key)).Append("\n");
		}
		this.Schedule.text = sb.ToString();
	}
}
