/*
 * Plays PvP and quest battles end to end on the fixture's server, switching among Aldric, Brenna,
 * Corwin and Dorran. The helpers share one flow. StartAs rebuilds the UI roots and logs in,
 * FindOpponent opens the attack popup and picks the bard, FindNext skips to the next opponent, and
 * Result waits for the end-of-battle popup. Frames are advanced by Engine.Step, with short sleeps
 * in Wait, because server answers and scene changes take many frames. Most tests end with a fresh
 * login to check what the server kept.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PvpTests
{
	private static void Wait(int frames)
	{
		// Each frame also sleeps 5 ms, so Wait(60) spans at least 300 ms of real time.
		for (int i = 0; i < frames; i++) { Engine.Step(); System.Threading.Thread.Sleep(5); }
	}

	private static T Shown<T>() where T : Component
	{
		// Steps frames until an object of type T exists, then returns it.
		GameServerFixture.StepUntil(() => Object.FindObjectOfType<T>() != null);
		return Object.FindObjectOfType<T>();
	}

	// The game as the host starts it, with the UI roots of its scene (a new login gets new ones).
	private static void StartAs(GameServerFixture f, string userId, string token)
	{
		// DestroyImmediate removes the old roots at once, so the login that follows never finds
		// them.
		Object.DestroyImmediate(ServiceLocator.HUDUIRoot);
		Object.DestroyImmediate(ServiceLocator.GameboardUIRoot);
		ServiceLocator.HUDUIRoot = new GameObject("UI Root (HUD)");
		ServiceLocator.GameboardUIRoot = new GameObject("UI Root (Gameboard)");
		f.StartAs(userId, token);
		ServiceLocator.GameboardCamera = new GameObject("GameboardCamera").AddComponent<tk2dCamera>();
	}

	// From the town: the attack popup, the bard as leader, then the search for an opponent.
	private static PvpViewOpponentHUD FindOpponent()
	{
		GameServerFixture.StepUntil(() => Object.FindObjectOfType<TownHUD>() != null);
		GameServerFixture.Tap(Object.FindObjectOfType<TownHUD>(), "PvpButton");
		AttackPopup popup = Shown<AttackPopup>();
		Wait(60);
		GameServerFixture.Tap(popup, "HeroSelector/ScrollPanel/QuestHero_e_hero_bard");
		// Tapping the bard makes h1 the only leader.
		Assert.Equal(new[] { "h1" }, popup.Leaders);
		GameServerFixture.Tap(popup, "SelectOpponentButton");
		return Shown<PvpViewOpponentHUD>();
	}

	// Passes on the opponent shown for the next one.
	private static PvpViewOpponentHUD FindNext(PvpViewOpponentHUD view)
	{
		GameServerFixture.Tap(view, "FindNextRoot/FindNewButton");
		// The search brings up a new HUD, so the wait is for an instance other than the one passed
		// in.
		GameServerFixture.StepUntil(() => Object.FindObjectOfType<PvpViewOpponentHUD>() != null && Object.FindObjectOfType<PvpViewOpponentHUD>() != view);
		return Object.FindObjectOfType<PvpViewOpponentHUD>();
	}

	// The result popup once its Done button shows and the battle HUD has gone.
	private static PvpVictoryPopup Result(string prefab)
	{
		// The popup is matched by its object name, which tells a victory popup from a defeat
		// popup.
		GameServerFixture.StepUntil(() => Object.FindObjectsOfType<PvpVictoryPopup>().Any(p => p.name == prefab && p.DoneButton.activeInHierarchy));
		// A further 100 frames, at least 500 ms, pass before the popup is returned for its Done
		// tap.
		Wait(100);
		return Object.FindObjectsOfType<PvpVictoryPopup>().First(p => p.name == prefab);
	}

	[Fact]
	public void ABattleLostToBrennaCostsTrophiesAndEndsInHerBattleLogAndTheLeaderboard()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			StartAs(f, "u1", "t-aldric");
			int coins = GameState.Player.GetResourceValue("e_resource_coin");
			PvpViewOpponentHUD view = FindOpponent();
			Assert.Equal("Brenna", view.OpponentName.text);
			// Finding an opponent costs 60 coins.
			Assert.Equal(coins - 60, GameState.Player.GetResourceValue("e_resource_coin"));
			// Her defense's knight gives her power.
			Assert.NotEqual("Power 0", view.PowerLabel.text);

			// Brenna's knight (level 8) holds her watchtower against Aldric's bard (level 6).
			GameServerFixture.Tap(view, "FooterRoot/FightButton");
			GameServerFixture.Tap(Result("PVPDefeatPopup"), "DoneButton");
			// The PvP town is also a MapScene, so it is excluded so that the wait ends only in the
			// home town.
			GameServerFixture.StepUntil(() => ServiceLocator.SceneManager.GetActiveScene() is MapScene && !(ServiceLocator.SceneManager.GetActiveScene() is PvpMapScene));
			int trophies = GameState.Player.GetResourceValue("e_resource_pvp_trophy");
			// The loss leaves the attacker below 410 trophies.
			Assert.True(trophies < 410);
			// The HUD shows the trophy count formatted with N0 group separators.
			Assert.Equal(trophies.ToString("N0"), Object.FindObjectOfType<TownHUD>().PvpLeaderboardLabel.text);
			Wait(60);

			// Brenna logs in through the fixture directly, keeping the current UI roots.
			f.StartAs("u2", "t-brenna");
			PvpBattleResult battle = Assert.Single(GameState.Player.DefenseHistory);
			Assert.Equal("Aldric", battle.AttackerName);
			Assert.True(battle.WasDefended);
			ServiceLocator.PvpManager.GetPvpLeaderboard();
			GameServerFixture.StepUntil(() => ServiceLocator.PvpManager.LeaderboardTop.Count > 0);
			Assert.Equal("Brenna", ServiceLocator.PvpManager.LeaderboardTop[0].ScreenName);
			// Her leaderboard entry is 450 trophies plus the change this defense gave her.
			Assert.Equal(450 + battle.DefenderTrophyDelta, ServiceLocator.PvpManager.LeaderboardTop[0].Trophies);
		}
	}

	[Fact]
	public void FindingTheNextOpponentShowsTheirTownAndATownWithoutDefendersIsWonAtOnce()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			StartAs(f, "u1", "t-aldric");
			int coins = GameState.Player.GetResourceValue("e_resource_coin");
			PvpViewOpponentHUD view = FindOpponent();
			PvpMapScene town = (PvpMapScene)ServiceLocator.SceneManager.GetActiveScene();
			// f10 is a fixture of the first town shown and is gone once the next town is loaded.
			Assert.NotNull(town.FixtureContainer.transform.Find("f10"));
			view = FindNext(view);
			Assert.Equal("Corwin", view.OpponentName.text);
			Assert.Null(town.FixtureContainer.transform.Find("f10"));
			// Two finds cost 2 × 60 = 120 coins.
			Assert.Equal(coins - 120, GameState.Player.GetResourceValue("e_resource_coin"));

			// Corwin has no defenders: the fight is won as it starts, with his loot.
			GameServerFixture.Tap(view, "FooterRoot/FightButton");
			GameServerFixture.Tap(Result("PvpVictoryPopup"), "DoneButton");
			GameServerFixture.StepUntil(() => !(ServiceLocator.SceneManager.GetActiveScene() is PvpMapScene));
			Wait(60);
			int trophies = GameState.Player.GetResourceValue("e_resource_pvp_trophy");
			Assert.True(trophies > 410);
			// The win adds 600 coins of loot to what was left after the finds.
			Assert.Equal(coins - 120 + 600, GameState.Player.GetResourceValue("e_resource_coin"));
			Assert.Equal(trophies.ToString("N0"), Object.FindObjectOfType<TownHUD>().PvpLeaderboardLabel.text);
			Assert.Equal((coins - 120 + 600).ToString("N0"), Object.FindObjectOfType<TownHUD>().CoinLabel.text);
			int food = GameState.Player.GetResourceValue("e_resource_food");

			StartAs(f, "u1", "t-aldric");
			Assert.Equal(trophies, GameState.Player.GetResourceValue("e_resource_pvp_trophy"));
			// The battle log's count of attacks won.
			Assert.Equal(1, GameState.Player.GetAttackWins());
			Assert.Equal(food, GameState.Player.GetResourceValue("e_resource_food"));
			// The squad sent last time is offered again.
			GameServerFixture.StepUntil(() => Object.FindObjectOfType<TownHUD>() != null);
			GameServerFixture.Tap(Object.FindObjectOfType<TownHUD>(), "PvpButton");
			Assert.Equal(new[] { "h1" }, Shown<AttackPopup>().Leaders);
			// Opening the attack popup again does not charge coins.
			Assert.Equal(coins - 120 + 600, GameState.Player.GetResourceValue("e_resource_coin"));
		}
	}

	[Fact]
	public void TheLeadersAbilityStunsBrennasKnightThenTheBardRetreats()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			StartAs(f, "u1", "t-aldric");
			GameServerFixture.Tap(FindOpponent(), "FooterRoot/FightButton");

			// The bard's first blow fills the meter of the ability its might trait gives.
			PvpCombatHUD hud = Shown<PvpCombatHUD>();
			// Waits until h1 has an ability in the HUD and that ability is enabled.
			GameServerFixture.StepUntil(() => hud.ActiveAbilities.ContainsKey("h1") && hud.ActiveAbilities["h1"].IsEnabled);
			GameServerFixture.Tap(hud, "AbilitiesRoot/Unit1");
			// Brenna's knight is h7 among the defense entries.
			CombatEntryComponent knight = ServiceLocator.CombatManager.Defense.Entries["h7"];
			GameServerFixture.StepUntil(() => knight.IsStunned);
			// Besides the stun, the knight has taken damage below its maximum hit points.
			Assert.True(ServiceLocator.CombatManager.CurrentRound.GetHealth("h7") < knight.GetStats()["MaxHitPoints"]);

			GameServerFixture.Tap(hud, "EndBattleButton");
			GameServerFixture.Tap(hud, "EndBattleConfirmButton");
			// The bard leaves the battle alive, and ending early still brings up the defeat popup.
			Assert.True(ServiceLocator.CombatManager.CurrentRound.GetHealth("h1") > 0);
			GameServerFixture.Tap(Result("PVPDefeatPopup"), "DoneButton");
			GameServerFixture.StepUntil(() => !(ServiceLocator.SceneManager.GetActiveScene() is PvpMapScene));
		}
	}

	[Fact]
	public void DorranReadsTheLogOfHisFallenTownAndAvengesIt()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			StartAs(f, "u1", "t-aldric");
			PvpViewOpponentHUD view = FindOpponent();
			// Brenna, then Corwin, then Dorran: the third opponent found.
			view = FindNext(FindNext(view));
			Assert.Equal("Dorran", view.OpponentName.text);
			GameServerFixture.Tap(view, "FooterRoot/FightButton");
			GameServerFixture.Tap(Result("PvpVictoryPopup"), "DoneButton");
			Wait(60);
			// Ten minutes are added to the server clock before Dorran logs in.
			f.Server.ClockOffsetMs += 10 * 60 * 1000;

			// Back in his town Dorran learns of the battle; the log offers revenge on Aldric.
			StartAs(f, "u4", "t-dorran");
			GameServerFixture.Tap(Shown<DefenseCompletePopup>(), "LogButton");
			BattleLogEntry row = Shown<BattleLogEntry>();
			Assert.Equal("Aldric", row.NameLabel.text);
			GameServerFixture.Tap(row, "RevengeButton");
			AttackPopup popup = Shown<AttackPopup>();
			Wait(60);
			GameServerFixture.Tap(popup, "HeroSelector/ScrollPanel/QuestHero_e_hero_knight");
			int coins = GameState.Player.GetResourceValue("e_resource_coin");
			GameServerFixture.Tap(popup, "SelectOpponentButton");
			view = Shown<PvpViewOpponentHUD>();
			Assert.Equal("Aldric", view.OpponentName.text);
			// A revenge fight offers no find-next option.
			Assert.False(view.FindNextRoot.activeSelf);
			// A revenge costs no find fee.
			Assert.Equal(coins, GameState.Player.GetResourceValue("e_resource_coin"));
			GameServerFixture.Tap(view, "FooterRoot/FightButton");
			GameServerFixture.Tap(Result("PvpVictoryPopup"), "DoneButton");
			Wait(60);
			// The coins after the revenge win are the baseline that the relog must match.
			coins = GameState.Player.GetResourceValue("e_resource_coin");

			StartAs(f, "u4", "t-dorran");
			// His single defense entry is now marked as revenged.
			Assert.True(Assert.Single(GameState.Player.DefenseHistory).HasBeenRevenged);
			Assert.Equal(coins, GameState.Player.GetResourceValue("e_resource_coin"));
		}
	}

	[Fact]
	public void DorransWatchtowerTakesADefenseThatOutlastsALoginAndMeetsTheAttacker()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			StartAs(f, "u4", "t-dorran");
			Transform town = ((MapScene)ServiceLocator.SceneManager.GetActiveScene()).FixtureContainer.transform;
			GameServerFixture.Tap(town, "f13");
			GameServerFixture.Tap(town, "f13/Menu/Defensive");
			ConfigureDefensePopup popup = Shown<ConfigureDefensePopup>();
			Wait(60);
			// The knight, tapped first, becomes leader h9; the bard, tapped next, becomes troop
			// h10.
			GameServerFixture.Tap(popup, "HeroSelector/ScrollPanel/QuestHero_e_hero_knight");
			GameServerFixture.Tap(popup, "HeroSelector/ScrollPanel/QuestHero_e_hero_bard");
			GameServerFixture.Tap(popup, "CloseButton");
			Wait(60);

			StartAs(f, "u4", "t-dorran");
			// A new login reads back the squad and the two hero ids on f13.
			Assert.Equal(new[] { "h9" }, GameState.Player.DefenseLeaders);
			Assert.Equal(new[] { "h10" }, GameState.Player.DefenseTroops);
			Assert.Equal(2, GameState.Map.Fixtures["f13"].Defensive.HeroIds.Count);
			f.Server.ClockOffsetMs += 10 * 60 * 1000;

			StartAs(f, "u1", "t-aldric");
			PvpViewOpponentHUD view = FindOpponent();
			view = FindNext(FindNext(view));
			Assert.Equal("Dorran", view.OpponentName.text);
			// The keys are sorted as strings, so "h10" comes before "h9".
			Assert.Equal(new[] { "h10", "h9" }, ServiceLocator.CombatManager.Defense.Entries.Keys.OrderBy(k => k));
		}
	}

	[Fact]
	public void DorranFightsTheBridgeQuestsCombatTwiceFromItsNodeAndTheQuestIsDone()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			StartAs(f, "u4", "t-dorran");
			int food = GameState.Player.GetResourceValue("e_resource_food");
			int coins = GameState.Player.GetResourceValue("e_resource_coin");
			// Two fights from the same quest node. The first picks the squad, and the second
			// checks that it is offered again.
			for (int fight = 1; fight <= 2; fight++)
			{
				GameServerFixture.StepUntil(() => Object.FindObjectOfType<TownHUD>() != null);
				GameServerFixture.Tap(Object.FindObjectOfType<TownHUD>(), "QuestButton");
				QuestDetailsPopup quests = Shown<QuestDetailsPopup>();
				GameServerFixture.Tap(quests, "Sidebar/ScrollPanel/quest_item_e_quest_020_bridge/DefaultButton");
				GameServerFixture.Tap(quests, "MapNodeRoot/QuestMapNode");
				AttackPopup popup = Shown<AttackPopup>();
				Wait(60);
				// The second fight offers the squad of the first.
				if (fight == 1)
				{
					GameServerFixture.Tap(popup, "HeroSelector/ScrollPanel/QuestHero_e_hero_knight");
					GameServerFixture.Tap(popup, "HeroSelector/ScrollPanel/QuestHero_e_hero_bard");
				}
				Assert.Equal(new[] { "h9" }, popup.Leaders);
				Assert.Equal(new[] { "h10" }, popup.Troops);
				GameServerFixture.Tap(popup, "SelectOpponentButton");

				// The bridge's guard falls to Dorran's knight and bard: the quest counts each of its two fights.
				GameServerFixture.Tap(Result("PvpVictoryPopup"), "DoneButton");
				GameServerFixture.StepUntil(() => !(ServiceLocator.SceneManager.GetActiveScene() is PvpMapScene));
				// Progress counts the fights: 1 after the first and 2 after the second.
				Assert.Equal(fight, GameState.Player.GetQuestByEntityTemplateId("e_quest_020_bridge").Quest.Progress[0]);
				// No health bar is left under the gameboard UI root once the battle scene is gone.
				Assert.Null(GameObject.Find("UI Root (Gameboard)/HealthBar"));
				Wait(60);
			}
			Assert.True(ServiceLocator.QuestManager.IsQuestComplete("e_quest_020_bridge"));
			// Over both fights, food drops by 40 and coins rise by 300. The relog below must show
			// the same values.
			Assert.Equal(food - 40, GameState.Player.GetResourceValue("e_resource_food"));
			Assert.Equal(coins + 300, GameState.Player.GetResourceValue("e_resource_coin"));

			StartAs(f, "u4", "t-dorran");
			Assert.Equal(2, GameState.Player.GetQuestByEntityTemplateId("e_quest_020_bridge").Quest.Progress[0]);
			Assert.Equal(food - 40, GameState.Player.GetResourceValue("e_resource_food"));
			Assert.Equal(coins + 300, GameState.Player.GetResourceValue("e_resource_coin"));
		}
	}
}
