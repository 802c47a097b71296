using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class QuestTests
{
	[Fact]
	public void SidebarListsTheAvailableQuestsAndSelectsTheCompleteOne()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u4", "t-dorran");
			QuestDetailsPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<QuestDetailsPopup>("QuestDetailsNew", true);
			popup.Init();
			string[] items = popup.Sidebar.ScrollPanel.GetChildList().Select(t => t.name).ToArray();
			// The campaign sorts first with one entry for its quests, then complete, running and new
			// quests, repeat quests last; the level-gated quest is left out.
			Assert.Equal(new[] { "quest_item_e_quest_010_camp01", "quest_item_e_quest_001_side", "quest_item_e_quest_020_bridge", "quest_item_e_quest_002_main", "quest_item_e_quest_030_patrol" }, items);
			Assert.Equal("e_quest_001_side", popup.CurrentQuestEntityTemplateID);
			Assert.Equal("Wolves at the Mill", popup.TitleLabel.text);
			Assert.True(popup.ClaimButton.activeSelf);
			QuestSidebarItem campaign = popup.Sidebar.ScrollPanel.GetChild(0).GetComponent<QuestSidebarItem>();
			Assert.Equal("Campaign", campaign.CampaignLabel.text);
		}
	}

	[Fact]
	public void ClaimingACompleteQuestShowsItsRewardsAndDoneGrantsThem()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u4", "t-dorran");
			// Dorran's daily bonus, due on arrival, is closed first.
			GameServerFixture.StepUntil(() => ServiceLocator.UIManager.GetPopup<DailyBonusPopup>() != null);
			ServiceLocator.UIManager.GetPopup<DailyBonusPopup>().Close();
			QuestDetailsPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<QuestDetailsPopup>("QuestDetailsNew", true);
			popup.Init();
			popup.OnClaimClick();
			// The rewards popup follows, showing the influence earned; its Done grants the rewards.
			QuestRewardsPopup rewards = null;
			GameServerFixture.StepUntil(() => (rewards = ServiceLocator.UIManager.GetPopup<QuestRewardsPopup>()) != null);
			Assert.Equal("40", rewards.InfluenceLabel.text);
			Assert.Equal(1000, GameState.Player.GetResourceValue("e_resource_coin"));
			rewards.DoneButton.SendMessage("OnClick");
			GameServerFixture.StepUntil(() => ServiceLocator.UIManager.GetPopup<QuestRewardsPopup>() == null);
			Assert.Equal(1250, GameState.Player.GetResourceValue("e_resource_coin"));
			Assert.Null(GameState.Player.GetQuestByEntityTemplateId("e_quest_001_side"));
			Assert.Equal(4, ServiceLocator.QuestManager.NumberOfAvailableQuests);
			// A sync queued after the claim reloads the player as the server now holds it.
			bool synced = false;
			new AdminForceSyncTransaction { SuccessCallback = t => synced = true }.queue();
			GameServerFixture.StepUntil(() => synced);
			Assert.Equal(1250, GameState.Player.GetResourceValue("e_resource_coin"));
			Assert.Equal(290, GameState.Player.GetResourceValue("e_resource_accountxp"));
			Assert.Null(GameState.Player.GetQuestByEntityTemplateId("e_quest_001_side"));
			Assert.True(ServiceLocator.QuestManager.IsQuestClaimed("e_quest_001_side"));
			Assert.DoesNotContain("e_quest_001_side", ServiceLocator.QuestManager.GetAvailableQuests());
		}
	}

	[Fact]
	public void CombatQuestCompletesOnlyOnceItsCombatsAreWon()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u4", "t-dorran");
			QuestManager quests = ServiceLocator.QuestManager;
			Assert.Empty(quests.HandleRequirementHook("CombatRequirement", "e_combat_other", 1));
			Assert.Equal(new[] { "e_quest_020_bridge" }, quests.HandleRequirementHook("CombatRequirement", "e_combat_bridge", 1));
			Assert.False(quests.IsQuestComplete("e_quest_020_bridge"));
			quests.HandleRequirementHook("CombatRequirement", "e_combat_bridge", 1);
			Assert.True(quests.IsQuestComplete("e_quest_020_bridge"));
			Assert.True(quests.CompleteQuest("q2", false, false));
			Assert.Equal(550, GameState.Player.GetResourceValue("e_resource_food"));
		}
	}

	[Fact]
	public void RepeatQuestComesBackAfterItsCoolDown()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u4", "t-dorran");
			int now = (int)(ServiceLocator.time.projectedServerTimeInMilliseconds / 1000);
			GameState.Player.SetCounterValue("e_quest_030_patrol_completions", 1);
			GameState.Player.SetCounterValue("e_quest_030_patrol_completetime", now - 600);
			Assert.DoesNotContain("e_quest_030_patrol", ServiceLocator.QuestManager.GetAvailableQuests());
			GameState.Player.SetCounterValue("e_quest_030_patrol_completetime", now - 3600);
			Assert.Contains("e_quest_030_patrol", ServiceLocator.QuestManager.GetAvailableQuests());
		}
	}

	[Fact]
	public void QuestStartedWithAPickedHeroNarratesRushesForGemsAndIsClaimed()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			GameServerFixture.Tap(Object.FindObjectOfType<TownHUD>(), "QuestButton");
			QuestDetailsPopup quests = ServiceLocator.UIManager.GetPopup<QuestDetailsPopup>();
			GameServerFixture.Tap(quests, "Sidebar/ScrollPanel/quest_item_e_quest_002_main/DefaultButton");
			GameServerFixture.Tap(quests, "HeroSelector/ScrollPanel/QuestHero_e_hero_bard");
			GameServerFixture.Tap(quests, "StartButton");
			Assert.True(GameState.Player.IsHeroQuesting("h1"));

			// Its narration asks which way; the choice runs its trigger.
			QuestNarrationPopup narration = ServiceLocator.UIManager.GetPopup<QuestNarrationPopup>();
			Assert.Equal("Cut through the forest", narration.DecisionGrid.transform.Find("Decision1").GetComponent<UILabel>().text);
			GameServerFixture.Tap(narration, "DecisionGrid/Decision1");
			Assert.True(narration.IsClosed);
			Assert.Equal(1, GameState.Player.GetCounterValue("e_quest_002_main_forest"));

			// The questing hero offers the rush: 30 minutes for 30 gems.
			GameServerFixture.Tap(quests, "HeroSelector/ScrollPanel/QuestHero_e_hero_bard");
			RushPopup rush = ServiceLocator.UIManager.GetPopup<RushPopup>();
			Assert.Equal("30", rush.CostLabel.text);
			GameServerFixture.Tap(rush, "ConfirmButton");
			Assert.Equal(90, GameState.Player.GetResourceValue("e_resource_premium"));
			GameServerFixture.Tap(quests, "ClaimButton");
			QuestRewardsPopup rewards = null;
			GameServerFixture.StepUntil(() => (rewards = ServiceLocator.UIManager.GetPopup<QuestRewardsPopup>()) != null);
			GameServerFixture.Tap(rewards, "DoneButton");

			bool synced = false;
			new AdminForceSyncTransaction { SuccessCallback = t => synced = true }.queue();
			GameServerFixture.StepUntil(() => synced);
			Assert.Equal(90, GameState.Player.GetResourceValue("e_resource_premium"));
			Assert.Equal(2100, GameState.Player.GetResourceValue("e_resource_food"));
			Assert.True(ServiceLocator.QuestManager.IsQuestClaimed("e_quest_002_main"));
			Assert.False(GameState.Player.IsHeroQuesting("h1"));
		}
	}
}
