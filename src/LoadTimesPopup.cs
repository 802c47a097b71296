using System.Text;
using UnityEngine;

/// <summary>
/// Debug popup listing the load timings that TimeTracker measured, one "name: ms" a line.
/// </summary>
public class LoadTimesPopup : PopupBehavior
{
	public UILabel Times;

	public void Setup()
	{
		StringBuilder sb = new StringBuilder();
		foreach (var entry in TimeTracker.DeltaTimes)
		{
			sb.Append(entry.Key).Append(": ").Append((int)entry.Value).Append("ms\n");
		}
		this.Times.text = sb.ToString();
	}
}
