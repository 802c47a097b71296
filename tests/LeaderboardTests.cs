using UnityEngine;
using Xunit;

[Collection("Engine")]
public class LeaderboardTests
{
	[Fact]
	public void EventLeaderboardFillsFromTheServer()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			EventLeaderboardPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<EventLeaderboardPopup>("EventsPopup", true);
			popup.Init("e_event_spring");
			GameServerFixture.StepUntil(() => popup.ScrollPanel.GetComponentsInChildren<EventLeaderboardEntry>().Length == 2);

			EventLeaderboardEntry[] rows = popup.ScrollPanel.GetComponentsInChildren<EventLeaderboardEntry>();
			Assert.Equal("Brenna", rows[0].PlayerName.text);
			Assert.Equal("520", rows[0].ResourceLabel.text);
			Assert.Equal("Aldric", rows[1].PlayerName.text);
			Assert.True(rows[1].YouBanner.activeSelf);
			Assert.Equal(2, ServiceLocator.EventManager.GetPlayerRankInEvent("e_event_spring"));
		}
	}
}
