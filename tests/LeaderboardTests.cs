using UnityEngine;
using Xunit;

[Collection("Engine")]
public class LeaderboardTests
{
	private static EventLeaderboardEntry[] OpenEventBoard(GameObject hud)
	{
		hud.transform.Find("EventButton").gameObject.SendMessage("OnClick");
		EventLeaderboardPopup popup = Object.FindObjectOfType<EventLeaderboardPopup>();
		// The rows appear only after the server answers, so frames are stepped until exactly two
		// exist; any other count ends in the fixture's timeout assertion.
		GameServerFixture.StepUntil(() => popup.ScrollPanel.GetComponentsInChildren<EventLeaderboardEntry>().Length == 2);
		return popup.ScrollPanel.GetComponentsInChildren<EventLeaderboardEntry>();
	}

	[Fact]
	public void AHarvestRaisesThePlayersScoreOnTheEventBoard()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			GameServerFixture.StepUntil(() => Object.FindObjectOfType<TownHUD>() != null);
			GameObject hud = Object.FindObjectOfType<TownHUD>().gameObject;
			// Before the harvest, Brenna leads and the second row, with 340, carries the you
			// banner.
			EventLeaderboardEntry[] rows = OpenEventBoard(hud);
			Assert.Equal("Brenna", rows[0].PlayerName.text);
			Assert.False(rows[0].YouBanner.activeSelf);
			Assert.Equal("340", rows[1].ResourceLabel.text);
			Assert.True(rows[1].YouBanner.activeSelf);
			// The close button is looked up two levels above the first row.
			rows[0].transform.parent.parent.Find("CloseButton").gameObject.SendMessage("OnClick");

			GameObject mine = ((MapScene)ServiceLocator.SceneManager.GetActiveScene()).FixtureContainer.transform.Find("f4").gameObject;
			mine.SendMessage("OnClick");
			mine.transform.Find("Menu/Harvest").gameObject.SendMessage("OnClick");
			// Waiting until the popup is gone keeps OpenEventBoard's FindObjectOfType from picking
			// up the old popup and its stale rows.
			GameServerFixture.StepUntil(() => Object.FindObjectOfType<EventLeaderboardPopup>() == null);
			rows = OpenEventBoard(hud);
			Assert.Equal("Aldric", rows[0].PlayerName.text);
			// The harvest at fixture f4 adds 200 (340 to 540), which puts Aldric ahead of Brenna.
			Assert.Equal("540", rows[0].ResourceLabel.text);

			// A fresh start as the same player still shows 540, so the score holds across logins.
			f.StartAs("u1", "t-aldric");
			GameServerFixture.StepUntil(() => Object.FindObjectOfType<TownHUD>() != null);
			Assert.Equal("540", OpenEventBoard(Object.FindObjectOfType<TownHUD>().gameObject)[0].ResourceLabel.text);
		}
	}

	[Fact]
	public void TheEventBoardsPrizeListsEachRankBandsRewards()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			GameServerFixture.StepUntil(() => Object.FindObjectOfType<TownHUD>() != null);
			OpenEventBoard(Object.FindObjectOfType<TownHUD>().gameObject);
			Object.FindObjectOfType<EventLeaderboardPopup>().PrizeContainer.SendMessage("OnClick");
			EventPrizeEntry band = Object.FindObjectOfType<EventPrizePopup>().PrizeGrid.GetComponentInChildren<EventPrizeEntry>();
			Assert.Equal("1 - 10", band.HeaderLabel.text);
			// Here the player is second with 340, which falls inside the 1 - 10 band.
			Assert.True(band.YouBanner.activeSelf);
			Assert.Equal("Gold <500", band.ItemLabels[0].text);
			Assert.Equal("Festival Chest <1", band.ItemLabels[1].text);
			Assert.Equal("gear_icon", band.IconContainers[1].transform.GetChild(0).name);

			// Brenna, first on the board, is in the 1 - 10 band too.
			GameServerFixture.Tap(Object.FindObjectOfType<EventPrizePopup>(), "CloseButton");
			// Both popups are closed and gone before the next start, so the lookups after it find
			// the new ones.
			GameServerFixture.Tap(Object.FindObjectOfType<EventLeaderboardPopup>(), "CloseButton");
			GameServerFixture.StepUntil(() => Object.FindObjectOfType<EventLeaderboardPopup>() == null && Object.FindObjectOfType<EventPrizePopup>() == null);
			f.StartAs("u2", "t-brenna");
			GameServerFixture.StepUntil(() => Object.FindObjectOfType<TownHUD>() != null);
			OpenEventBoard(Object.FindObjectOfType<TownHUD>().gameObject);
			Object.FindObjectOfType<EventLeaderboardPopup>().PrizeContainer.SendMessage("OnClick");
			Assert.True(Object.FindObjectOfType<EventPrizePopup>().PrizeGrid.GetComponentInChildren<EventPrizeEntry>().YouBanner.activeSelf);
		}
	}

	[Fact]
	public void PvpLeaderboardListsPlayersByTrophiesThenGuildsByHonor()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			// StartAs has already waited for the map scene, so the HUD is there without more
			// stepping.
			ServiceLocator.UIManager.TownHUD.transform.Find("PvpLeaderboardButton").gameObject.SendMessage("OnClick");
			PvpLeaderboardPopup popup = ServiceLocator.UIManager.GetPopup<PvpLeaderboardPopup>();
			GameServerFixture.StepUntil(() => popup.ScrollPanel.GetComponentsInChildren<PvpLeaderboardEntry>().Length == 4);
			PvpLeaderboardEntry[] rows = popup.ScrollPanel.GetComponentsInChildren<PvpLeaderboardEntry>();
			Assert.Equal("Brenna", rows[0].PlayerName.text);
			Assert.Equal("450", rows[0].TrophyLabel.text);
			Assert.Equal("2", rows[1].PlayerRank.text);
			// The second row, ranked 2, is drawn in yellow.
			Assert.Equal(Color.yellow, rows[1].PlayerName.color);

			popup.transform.Find("GuildsTab").gameObject.SendMessage("OnClick");
			GameServerFixture.StepUntil(() => popup.ScrollPanel.GetComponentsInChildren<GuildLeaderboardItem>().Length == 2);
			GuildLeaderboardItem[] guilds = popup.ScrollPanel.GetComponentsInChildren<GuildLeaderboardItem>();
			Assert.Equal("Iron Vanguard", guilds[0].NameLabel.text);
			Assert.Equal("450", guilds[0].HonorLabel.text);
			Assert.Equal("2", guilds[1].RankLabel.text);
			// Switching to the guilds tab removes every player row from the scroll panel.
			Assert.Empty(popup.ScrollPanel.GetComponentsInChildren<PvpLeaderboardEntry>());
		}
	}

	[Fact]
	public void PlayerCardFromTheLeaderboardShowsThatPlayersTown()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			ServiceLocator.UIManager.TownHUD.transform.Find("PvpLeaderboardButton").gameObject.SendMessage("OnClick");
			PvpLeaderboardPopup popup = ServiceLocator.UIManager.GetPopup<PvpLeaderboardPopup>();
			GameServerFixture.StepUntil(() => popup.ScrollPanel.GetComponentsInChildren<PvpLeaderboardEntry>().Length == 4);
			// A tap on the first row, Brenna's, opens her player card.
			popup.ScrollPanel.GetComponentInChildren<PvpLeaderboardEntry>().SendMessage("OnClick");
			LeaderboardFlyout card = ServiceLocator.UIManager.GetPopup<LeaderboardFlyout>();
			Assert.Equal("Brenna", card.PlayerName.text);
			Assert.Equal("Honor 450", card.HonorLabel.text);

			card.transform.Find("ViewBaseButton").gameObject.SendMessage("OnClick");
			GameServerFixture.StepUntil(() => ServiceLocator.SceneManager.ActiveScene == ViewUserMapScene.NAME);
			ViewPlayerHUD hud = Object.FindObjectOfType<ViewPlayerHUD>();
			Assert.Equal("Brenna", hud.UserName.text);
			// While another town is shown, GameState.Map points at the viewed map.
			Assert.Equal(GameState.ViewMap, GameState.Map);
			Assert.NotNull(Object.FindObjectOfType<ViewUserMapScene>().FixtureContainer.transform.Find("f9"));

			hud.transform.Find("HomeButton").gameObject.SendMessage("OnClick");
			// The home button switches back within the same call, so this is checked without
			// stepping frames.
			Assert.Equal(MapScene.NAME, ServiceLocator.SceneManager.ActiveScene);
			Assert.Equal(GameState.PlayerMap, GameState.Map);
		}
	}
}
