// Stand-in for the game's server: matchmaking, battles (trophies, loot, the defender's battle log,
// shields), revenge checks and the leaderboards computed from the players held.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		private const long ONLINE_MS = 5 * 60 * 1000;
		private const long SHIELD_MS = 12 * 60 * 60 * 1000;
		private const double LOOT_SHARE = 0.2;

		private bool Shielded(JsonObject account) { return Num(account, "ShieldUntil") > Now; }
		private bool Online(JsonObject account) { return sessions.ContainsValue(account) && Now - Num(account, "LastSeen") < ONLINE_MS; }

		/// <summary>With no opponent named, the unshielded, offline player outside the attacker's guild
		/// whose trophies are closest and who was not passed on; one found costs the find fee sent. Their
		/// defense's heroes come with their town.</summary>
		private JsonObject Inspect(JsonObject account, JsonObject args)
		{
			string wanted = Str(args, "opponentId");
			JsonObject myGuild = GuildOf(account);
			HashSet<string> passed = new HashSet<string>(Arr(account, "Passed").Select(p => p.ToString()));
			JsonObject opponent = wanted != null ? Account(wanted) : accounts
				.Where(o => o != account && !Shielded(o) && !Online(o) && !passed.Contains(Str(o, "UserId")) && (myGuild == null || GuildOf(o) != myGuild))
				.OrderBy(o => Math.Abs(Trophies(o) - Trophies(account)))
				.FirstOrDefault();
			if (opponent == null)
			{
				Arr(account, "Passed").Clear();
				return Ok(new JsonObject { ["inspectMessage"] = "No opponent found" });
			}
			double diff = Trophies(opponent) - Trophies(account);
			int win = (int)Math.Clamp(20 + diff / 20, 5, 40);
			int lose = (int)Math.Clamp(20 - diff / 20, 5, 40);
			int coins = (int)(Resource(opponent, "e_resource_coin") * LOOT_SHARE);
			int mats = (int)(Resource(opponent, "e_resource_upgradematerials") * LOOT_SHARE);
			account["Match"] = new JsonObject { ["Opponent"] = Str(opponent, "UserId"), ["Win"] = win, ["Lose"] = lose, ["Coins"] = coins, ["Mats"] = mats };
			Grant(account, "e_resource_coin", -Num(args, "findCost"));
			JsonObject player = Player(opponent);
			// The heroes the opponent set to defend are the ones the attacker meets.
			HashSet<string> defenders = new HashSet<string>(Arr(player, "DefenseLeaders").Concat(Arr(player, "DefenseTroops")).Select(id => id.ToString()));
			JsonObject heroes = new JsonObject();
			foreach (var hero in Obj(player, "Heroes").Where(h => defenders.Contains(h.Key))) { heroes[hero.Key] = hero.Value.DeepClone(); }
			JsonObject result = new JsonObject
			{
				["opponentId"] = Str(opponent, "UserId"),
				["opponentScreenName"] = Str(player, "ScreenName"),
				["opponentResources"] = new JsonObject { ["e_resource_coin"] = coins, ["e_resource_upgradematerials"] = mats },
				["opponentFixtures"] = Obj(Map(opponent), "Fixtures").DeepClone(),
				["opponentHeroes"] = heroes,
				["opponentDefenseLeaders"] = Arr(player, "DefenseLeaders").DeepClone(),
				["opponentDefenseTroops"] = Arr(player, "DefenseTroops").DeepClone(),
				["counters"] = Obj(player, "Counters").DeepClone(),
				["opponentTrophyCount"] = Trophies(opponent),
				["winTrophy"] = win,
				["loseTrophy"] = lose,
			};
			JsonObject guild = GuildOf(opponent);
			if (guild != null) { result["GuildMembership"] = Digest(guild); }
			return Ok(result);
		}

		private JsonObject StartCombat(JsonObject account, JsonObject args)
		{
			JsonObject match = account["Match"] as JsonObject;
			if (match == null || Str(match, "Opponent") != Str(args, "opponentId")) { return Error("No match with " + Str(args, "opponentId")); }
			match["Started"] = true;
			Grant(account, "e_resource_food", -Num(args, "foodCost"));
			if (args["isRevenge"] != null && args["isRevenge"].GetValue<bool>())
			{
				match["RevengeTimestamp"] = Num(args, "revengeTimestamp");
			}
			// An attacker's own shield drops when they attack.
			account["ShieldUntil"] = 0;
			return Ok(new JsonObject());
		}

		/// <summary>Trophies and loot move from the loser to the winner, the defender's battle log gets
		/// the result and a beaten defender gets a shield.</summary>
		private JsonObject FinishCombat(JsonObject account, JsonObject args)
		{
			JsonObject match = account["Match"] as JsonObject;
			if (match == null || match["Started"] == null) { return Error("No combat in progress"); }
			account.Remove("Match");
			JsonObject defender = Account(Str(match, "Opponent"));
			bool won = args["isVictorious"].GetValue<bool>();
			int attackerDelta = won ? (int)Num(match, "Win") : -(int)Math.Min(Num(match, "Lose"), Trophies(account));
			int defenderDelta = won ? -(int)Math.Min(Num(match, "Lose"), Trophies(defender)) : (int)Num(match, "Win");
			int coins = won ? (int)Num(match, "Coins") : 0;
			int mats = won ? (int)Num(match, "Mats") : 0;
			Grant(account, "e_resource_pvp_trophy", attackerDelta);
			Grant(defender, "e_resource_pvp_trophy", defenderDelta);
			Grant(account, "e_resource_coin", coins);
			Grant(account, "e_resource_upgradematerials", mats);
			Grant(defender, "e_resource_coin", -coins);
			Grant(defender, "e_resource_upgradematerials", -mats);
			Count(account, won ? "PVPAttackWins" : "PVPAttackLoss", 1);
			Count(defender, won ? "pvp_defense_losses" : "pvp_defense_wins", 1);
			if (won) { defender["ShieldUntil"] = Now + SHIELD_MS; }
			// A revenge that is won avenges the battle it answers.
			foreach (JsonNode avenged in Arr(Player(account), "DefenseHistory"))
			{
				if (won && match["RevengeTimestamp"] != null && Str(avenged, "AttackerId") == Str(defender, "UserId") && Num(avenged, "BattleTimestamp") == Num(match, "RevengeTimestamp"))
				{
					avenged["HasBeenRevenged"] = true;
				}
			}
			JsonObject entry = new JsonObject
			{
				["AttackerId"] = Str(account, "UserId"),
				["AttackerName"] = Str(Player(account), "ScreenName"),
				["DefenderId"] = Str(defender, "UserId"),
				["DefenderName"] = Str(Player(defender), "ScreenName"),
				["TotalCoins"] = coins,
				["TotalMaterials"] = mats,
				["AttackerTrophyDelta"] = attackerDelta,
				["DefenderTrophyDelta"] = defenderDelta,
				["VictoryStars"] = won ? 1 : 0,
				["BattleTimestamp"] = Now / 1000,
				["WasDefended"] = !won,
				["HasBeenRevenged"] = false,
				["LastPower"] = Num(Player(account), "Power"),
			};
			Arr(Player(defender), "DefenseHistory").Add(entry);
			return Ok(new JsonObject { ["Battle"] = entry.DeepClone(), ["Trophies"] = Trophies(account) });
		}

		private JsonObject FinishPve(JsonObject account, JsonObject args)
		{
			string combat = Str(args, "combatEntityTemplateId");
			if (Str(account, "Pve") != combat) { return Error("No combat " + combat + " in progress"); }
			account.Remove("Pve");
			bool won = args["isVictorious"].GetValue<bool>();
			Count(account, combat + (won ? "_wins" : "_losses"), 1);
			// A win counts towards the running quests' tasks that name the combat (seed "Quests" Tasks), as the device counts it.
			foreach (var quest in Obj(Player(account), "Quests"))
			{
				JsonArray tasks = seed["Quests"]?[Str(quest.Value, "EntityTemplateId") ?? string.Empty]?["Tasks"] as JsonArray ?? new JsonArray();
				for (int i = 0; won && i < tasks.Count; i++)
				{
					if (Str(tasks[i], "Type") != "CombatRequirement" || Str(tasks[i], "CounterName") != combat) { continue; }
					JsonArray progress = Arr(Obj(quest.Value.AsObject(), "Quest"), "Progress");
					while (progress.Count <= i) { progress.Add(0); }
					progress[i] = ToNum(progress[i]) + 1;
				}
			}
			foreach (var loot in args["loot"] as JsonObject ?? new JsonObject()) { Grant(account, loot.Key, ToNum(loot.Value)); }
			return Ok(new JsonObject { ["Wins"] = Num(Obj(Player(account), "Counters"), combat + "_wins") });
		}

		/// <summary>Revenge needs the attacker offline and unshielded, and the battle not avenged yet.</summary>
		private JsonObject TryRevenge(JsonObject account, JsonObject args)
		{
			JsonObject battle = args["data"] as JsonObject;
			JsonObject attacker = Account(Str(battle, "AttackerId"));
			string reason = null;
			if (attacker == null) { reason = "Missing"; }
			else if (Online(attacker)) { reason = "Online"; }
			else if (Shielded(attacker)) { reason = "Shield"; }
			else if (Arr(Player(account), "DefenseHistory").Any(e => Str(e, "AttackerId") == Str(battle, "AttackerId") && Num(e, "BattleTimestamp") == Num(battle, "BattleTimestamp") && e["HasBeenRevenged"] != null && e["HasBeenRevenged"].GetValue<bool>())) { reason = "Revenged"; }
			return Ok(new JsonObject { ["Success"] = reason == null, ["Reason"] = reason });
		}

		/// <summary>One board per event key that any player has a score for.</summary>
		private JsonObject EventBoards(JsonObject account, JsonObject args)
		{
			JsonObject events = new JsonObject();
			IEnumerable<string> keys = accounts.SelectMany(o => EventScores(o).Select(kv => kv.Key)).Distinct().ToList();
			foreach (string key in keys)
			{
				List<JsonObject> rows = accounts.Where(o => EventScores(o)[key] != null).Select(Social).ToList();
				events[key] = Board(rows, s => Num(s["EventScores"], key), s => Str(s, "PlayerId") == Str(account, "UserId"));
			}
			return Ok(new JsonObject { ["Events"] = events });
		}

		private JsonObject SimulateLoss(JsonObject account, JsonObject args)
		{
			JsonObject attacker = accounts.FirstOrDefault(o => o != account);
			if (attacker == null) { return Error("No other player"); }
			attacker["Match"] = new JsonObject { ["Opponent"] = Str(account, "UserId"), ["Win"] = 20, ["Lose"] = 20, ["Coins"] = (int)(Resource(account, "e_resource_coin") * LOOT_SHARE), ["Mats"] = (int)(Resource(account, "e_resource_upgradematerials") * LOOT_SHARE), ["Started"] = true };
			FinishCombat(attacker, new JsonObject { ["isVictorious"] = true });
			return Sync(account);
		}
	}
}
