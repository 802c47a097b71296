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

	[Fact]
	public void PvpLeaderboardListsPlayersByTrophiesThenGuildsByHonor()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			PvpLeaderboardPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<PvpLeaderboardPopup>("PVPLeaderboardPopup", true);
			popup.Setup();
			GameServerFixture.StepUntil(() => popup.ScrollPanel.GetComponentsInChildren<PvpLeaderboardEntry>().Length == 4);
			PvpLeaderboardEntry[] rows = popup.ScrollPanel.GetComponentsInChildren<PvpLeaderboardEntry>();
			Assert.Equal("Brenna", rows[0].PlayerName.text);
			Assert.Equal("450", rows[0].TrophyLabel.text);
			Assert.Equal("2", rows[1].PlayerRank.text);
			Assert.Equal(Color.yellow, rows[1].PlayerName.color);

			popup.transform.Find("GuildsTab").gameObject.SendMessage("OnClick");
			GameServerFixture.StepUntil(() => popup.ScrollPanel.GetComponentsInChildren<GuildLeaderboardItem>().Length == 2);
			GuildLeaderboardItem[] guilds = popup.ScrollPanel.GetComponentsInChildren<GuildLeaderboardItem>();
			Assert.Equal("Iron Vanguard", guilds[0].NameLabel.text);
			Assert.Equal("450", guilds[0].HonorLabel.text);
			Assert.Equal("2", guilds[1].RankLabel.text);
			Assert.Empty(popup.ScrollPanel.GetComponentsInChildren<PvpLeaderboardEntry>());
		}
	}

	[Fact]
	public void PlayerCardFromTheLeaderboardShowsThatPlayersTown()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			ServiceLocator.HUDUIRoot = new GameObject("UI Root (HUD)");
			f.StartAs("u1", "t-aldric");
			ServiceLocator.UIManager.TownHUD.transform.Find("PvpLeaderboardButton").gameObject.SendMessage("OnClick");
			PvpLeaderboardPopup popup = ServiceLocator.UIManager.GetPopup<PvpLeaderboardPopup>();
			GameServerFixture.StepUntil(() => popup.ScrollPanel.GetComponentsInChildren<PvpLeaderboardEntry>().Length == 4);
			popup.ScrollPanel.GetComponentInChildren<PvpLeaderboardEntry>().SendMessage("OnClick");
			LeaderboardFlyout card = ServiceLocator.UIManager.GetPopup<LeaderboardFlyout>();
			Assert.Equal("Brenna", card.PlayerName.text);
			Assert.Equal("Honor 450", card.HonorLabel.text);

			card.transform.Find("ViewBaseButton").gameObject.SendMessage("OnClick");
			GameServerFixture.StepUntil(() => ServiceLocator.SceneManager.ActiveScene == ViewUserMapScene.NAME);
			ViewPlayerHUD hud = Object.FindObjectOfType<ViewPlayerHUD>();
			Assert.Equal("Brenna", hud.UserName.text);
			Assert.Equal(GameState.ViewMap, GameState.Map);
			Assert.NotNull(Object.FindObjectOfType<ViewUserMapScene>().FixtureContainer.transform.Find("f9"));

			hud.transform.Find("HomeButton").gameObject.SendMessage("OnClick");
			Assert.Equal(MapScene.NAME, ServiceLocator.SceneManager.ActiveScene);
			Assert.Equal(GameState.PlayerMap, GameState.Map);
		}
	}
}
