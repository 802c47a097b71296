// Stand-in for the game's server: the transaction types, each computed from the state held and the
// arguments sent, changing that state as the transaction says.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		private Dictionary<string, Func<JsonObject, JsonObject, JsonObject>> handlers;

		private Dictionary<string, Func<JsonObject, JsonObject, JsonObject>> Handlers()
		{
			if (handlers != null) { return handlers; }
			handlers = new Dictionary<string, Func<JsonObject, JsonObject, JsonObject>>
			{
				// Admin and developer tools
				["AdminFindScreenNameTransaction"] = (a, x) => FindScreenName(x, false),
				["AdminAssumeIdentityTransaction"] = (a, x) => FindScreenName(x, true),
				["AdminSaveBlobTransaction"] = SaveBlob,
				["AdminTestChatReceiveMessage"] = ChatTestMessage,
				["AdminGrantResourceTransaction"] = (a, x) => { Grant(a, Str(x, "resource"), Num(x, "amount")); return Ok(new JsonObject()); },
				["AdminZeroMeTransaction"] = (a, x) => { foreach (string r in new[] { "e_resource_coin", "e_resource_upgradematerials", "e_resource_food" }) { Grant(a, r, -Resource(a, r)); } return Sync(a); },
				["AdminDemiGodMe"] = (a, x) => { foreach (string r in Obj(Player(a), "Wallet").Select(kv => kv.Key).ToList()) { Grant(a, r, 999999); } return Sync(a); },
				["AdminForceSyncTransaction"] = (a, x) => Sync(a),
				["AdminClearAllDebrisTransaction"] = (a, x) => { RemoveFixtures(a, id => id.Contains("debris")); return Sync(a); },
				["AdminRegrowTransaction"] = Regrow,
				["AdminHarvestReadyTransaction"] = (a, x) => { EachFixture(a, f => { if (f["Harvest"] is JsonObject h) { h["LastHarvestTime"] = 0; } }); return Sync(a); },
				["AdminClearLTOStateTransaction"] = (a, x) => { Player(a).Remove("LtoOfferHistory"); Player(a).Remove("LastLTOOffered"); return Sync(a); },
				["AdminResetDailyCountersTransaction"] = (a, x) => { Obj(Player(a), "DailyCounters").Clear(); return Sync(a); },
				["AdminResetFreeRushesTransaction"] = (a, x) => { Obj(Player(a), "Counters")["free_rushes_used"] = 0; return Sync(a); },
				["ClearRepeatQuestCoolDownsTransaction"] = (a, x) => { Player(a).Remove("QuestCooldowns"); return Sync(a); },
				["AdminClearSentGuildInvitesTransaction"] = ClearSentInvites,
				["AdminSimulateLossTransaction"] = SimulateLoss,
				["AdminInboxClearTransaction"] = (a, x) => { Inbox(a).Clear(); return InboxReply(a); },
				["AdminInboxFillTransaction"] = (a, x) => { for (int i = 0; i < 5; i++) { AddMessage(a, "ResourceGrant", new JsonObject { ["Resource"] = "e_resource_coin", ["Quantity"] = 100 * (i + 1) }); } return InboxReply(a); },
				["AdminInboxResourceMessageTransaction"] = (a, x) => { AddMessage(a, "ResourceGrant", new JsonObject { ["Resource"] = "e_resource_premium", ["Quantity"] = 50 }); return InboxReply(a); },
				["AdminInboxEventMessageTransaction"] = (a, x) => { AddMessage(a, "EventGrant", new JsonObject { ["EventTitle"] = "Spring Festival", ["EventRank"] = 1, ["EventIcon"] = "event_spring_banner", ["e_resource_coin"] = 500 }); return InboxReply(a); },
				["AdminInboxHeroMessageTransaction"] = (a, x) => { AddMessage(a, "HeroGrant", new JsonObject())["Hero"] = new JsonObject { ["Name"] = "e_hero_bard", ["InstanceId"] = Guid.NewGuid().ToString("N"), ["PersistentData"] = new JsonObject { ["Stats"] = new JsonObject { ["Level"] = 10 } } }; return InboxReply(a); },

				// Inbox
				["ClaimInboxItemTransaction"] = ClaimInbox,
				["CancelInboxItemTransaction"] = (a, x) => TakeMessage(a, Str(x, "messageId")) != null ? Ok(new JsonObject()) : Error("No such message"),
				["ClaimTreasureChestInboxTransaction"] = ClaimChest,

				// Economy and town
				["ExchangeCurrencyTransaction"] = Exchange,
				["CraftResourceTransaction"] = Craft,
				["GearEquipTransaction"] = GearEquip,
				["StoreHeroTransaction"] = StoreHero,
				["NameHeroTransaction"] = NameHero,
				["StartRecruitingTransaction"] = StartRecruiting,
				["CollectRecruitTransaction"] = CollectRecruit,
				["HealHeroTransaction"] = HealHero,
				["StartQuestTransaction"] = StartQuest,
				["CompleteQuestTransaction"] = CompleteQuest,
				["RushTransaction"] = Rush,
				["ClaimDailyBonusTransaction"] = ClaimDailyBonus,
				["UpdateAchievementTransaction"] = UpdateAchievement,
				["HarvestTransaction"] = Harvest,
				["StartUpgradeTransaction"] = StartUpgrade,
				["CompleteUpgradeTransaction"] = CompleteUpgrade,
				["CancelUpgradeTransaction"] = CancelUpgrade,
				["ExcavateTransaction"] = Excavate,
				["StartJobTransaction"] = StartJob,
				["ResetJobTriesTransaction"] = (a, x) => { if (Resource(a, "e_resource_premium") < Num(x, "cost")) { return Error("Not enough gems"); } Grant(a, "e_resource_premium", -Num(x, "cost")); Obj(Player(a), "JobHistory").Remove(Str(x, "jobEtId") ?? string.Empty); return Ok(new JsonObject { ["Tries"] = 0 }); },
				["SetPlayerValueTransaction"] = (a, x) => { Obj(Player(a), x["isFlag"].GetValue<bool>() ? "Flags" : "Counters")[Str(x, "name")] = Num(x, "value"); return Ok(new JsonObject()); },
				["RecordLTOViewTransaction"] = (a, x) => { Obj(Player(a), "LtoOfferHistory")[Str(x, "id")] = Now / 1000; Player(a)["LastLTOOffered"] = Str(x, "id"); return Ok(new JsonObject()); },
				["PreRollDecisionPointTransaction"] = (a, x) => { int roll = new Random().Next(100); Obj(Player(a), "DecisionRolls")[Str(x, "iD")] = roll; return Ok(new JsonObject { ["Roll"] = roll }); },
				["FTUEPickInitialHeroTransaction"] = PickHero,
				["PurchaseItemTransaction"] = Purchase,
				["VerifyPurchaseTransaction"] = VerifyPurchase,
				["RebindPlatformIdTransaction"] = (a, x) => { a["AuthToken"] = Guid.NewGuid().ToString("N"); return Ok(new JsonObject { ["AuthToken"] = Str(a, "AuthToken"), ["UserId"] = Str(a, "UserId") }); },
				["ViewUserTransaction"] = ViewUser,

				// PvP and PvE
				["RecordPreferredAttackConfiguration"] = (a, x) => { Player(a)["PreferredLeaders"] = x["leaders"]?.DeepClone(); Player(a)["PreferredTroops"] = x["troops"]?.DeepClone(); return Ok(new JsonObject()); },
				["StartDefendingTransaction"] = StartDefending,
				["MatchmakingInspectTransaction"] = Inspect,
				["MatchmakingPassTransaction"] = (a, x) => { Arr(a, "Passed").Add(Str(x, "opponentId")); a.Remove("Match"); return Ok(new JsonObject()); },
				["StartCombatTransaction"] = StartCombat,
				["FinishCombatTransaction"] = FinishCombat,
				["StartPVECombatTransaction"] = (a, x) => { a["Pve"] = Str(x, "entityTemplateId"); Grant(a, "e_resource_food", -Num(x, "foodCost")); return Ok(new JsonObject()); },
				["FinishPveCombatTransaction"] = FinishPve,
				["ROTryGetPvpOpponentInfoTransaction"] = TryRevenge,
				["ROGetPvpLeaderboardTransaction"] = (a, x) => Ok(Board(accounts.Select(Social).ToList(), s => Num(s, "Trophies"), s => Str(s, "PlayerId") == Str(a, "UserId"))),
				["ROGetEventLeaderboardTransaction"] = EventBoards,

				// Guilds
				["CreateGuildTransaction"] = CreateGuild,
				["GuildSearchTransaction"] = (a, x) => Ok(new JsonObject { ["Guilds"] = new JsonArray(guilds.Where(g => Str(g, "Name").IndexOf(Str(x, "searchValue") ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0).Select(g => (JsonNode)Digest(g)).ToArray()) }),
				["ROGuildGetRecommendations"] = Recommend,
				["GuildLoadTransaction"] = (a, x) => { JsonObject g = Guild(Str(x, "guildId")); return g == null ? Error("No such guild") : Ok(FullGuild(g)); },
				["GuildGetLeaderboardTransaction"] = (a, x) => Ok(Board(guilds.Select(Digest).ToList(), d => Num(d, "TotalTrophies"), d => Str(d, "Id") == Str(x, "guildId"))),
				["JoinGuildTransaction"] = JoinGuild,
				["LeaveGuildTransaction"] = (a, x) => { JsonObject g = GuildOf(a); if (g == null) { return Error("Not in a guild"); } RemoveMember(g, Str(a, "UserId")); return Ok(new JsonObject { ["Result"] = "OK" }); },
				["EditGuildMOTDTransaction"] = EditMotd,
				["EditGuildTransaction"] = EditGuild,
				["PromoteGuildMemberTransaction"] = (a, x) => RoleChange(a, x, true),
				["DemoteGuildMemberTransaction"] = (a, x) => RoleChange(a, x, false),
				["KickGuildMemberTransaction"] = Kick,
				["ApproveGuildInviteTransaction"] = (a, x) => Invite(a, x, true),
				["DeclineGuildInviteTransaction"] = (a, x) => Invite(a, x, false),
			};
			return handlers;
		}

		private JsonObject Sync(JsonObject account)
		{
			JsonObject reply = Ok(new JsonObject());
			reply["player"] = PlayerState(account);
			reply["map"] = MapState(account);
			return reply;
		}

		private JsonObject FindScreenName(JsonObject args, bool withCredentials)
		{
			string name = Str(args, "name");
			JsonObject found = accounts.FirstOrDefault(o => string.Equals(Str(Player(o), "ScreenName"), name, StringComparison.OrdinalIgnoreCase));
			JsonObject result = new JsonObject { ["Found"] = found != null, ["ScreenName"] = name };
			if (found != null)
			{
				result["UserId"] = Str(found, "UserId");
				if (withCredentials) { result["AuthHash"] = Str(found, "AuthToken"); }
			}
			return Ok(result);
		}

		private JsonObject SaveBlob(JsonObject account, JsonObject args)
		{
			string name = Str(args, "name");
			bool ok = !string.IsNullOrWhiteSpace(name);
			if (ok)
			{
				blobs[name] = new JsonObject { ["Pvp"] = args["pvp"]?.DeepClone(), ["Player"] = Player(account).DeepClone(), ["Map"] = Map(account).DeepClone() };
			}
			return Ok(new JsonObject { ["Successful"] = ok, ["ScreenName"] = name });
		}

		private static void EachFixture(JsonObject account, Action<JsonObject> action)
		{
			foreach (KeyValuePair<string, JsonNode> f in Obj(Map(account), "Fixtures").ToList())
			{
				if (f.Value is JsonObject o) { action(o); }
			}
		}

		private static void RemoveFixtures(JsonObject account, Func<string, bool> templateMatches)
		{
			JsonObject fixtures = Obj(Map(account), "Fixtures");
			foreach (string id in fixtures.Where(f => templateMatches(Str(f.Value, "EntityTemplateId") ?? string.Empty)).Select(f => f.Key).ToList())
			{
				Arr(account, "ClearedDebris").Add(fixtures[id].DeepClone());
				fixtures.Remove(id);
			}
		}

		/// <summary>Debris cleared earlier grows back in its old place.</summary>
		private JsonObject Regrow(JsonObject account, JsonObject args)
		{
			JsonObject fixtures = Obj(Map(account), "Fixtures");
			foreach (JsonNode d in Arr(account, "ClearedDebris"))
			{
				fixtures[Str(d, "EntityId") ?? Guid.NewGuid().ToString("N")] = d.DeepClone();
			}
			Arr(account, "ClearedDebris").Clear();
			return Sync(account);
		}

		private JsonObject ClearSentInvites(JsonObject account, JsonObject args)
		{
			string me = Str(account, "UserId");
			foreach (JsonObject g in guilds)
			{
				JsonArray pending = Arr(g, "PendingInvites");
				foreach (JsonNode p in pending.Where(p => Str(p, "PlayerId") == me).ToList()) { pending.Remove(p); }
			}
			Arr(Player(account), "GuildInviteSent").Clear();
			return Sync(account);
		}

		private JsonObject AddMessage(JsonObject account, string type, JsonObject args)
		{
			JsonObject item = new JsonObject
			{
				["MessageId"] = Guid.NewGuid().ToString("N"),
				["MessageType"] = type,
				["IsAdminMessage"] = true,
				["SentOn"] = Now / 1000,
				["SentFrom"] = "admin",
				["Args"] = args,
			};
			Inbox(account).Add(item);
			return item;
		}

		private JsonObject InboxReply(JsonObject account)
		{
			return Ok(new JsonObject { ["Inbox"] = Inbox(account).DeepClone() });
		}

		private static JsonObject TakeMessage(JsonObject account, string messageId)
		{
			JsonArray inbox = Inbox(account);
			JsonNode item = inbox.FirstOrDefault(m => Str(m, "MessageId") == messageId);
			if (item != null) { inbox.Remove(item); }
			return item as JsonObject;
		}

		/// <summary>
		/// A resource message grants its quantity, a hero message adds its hero; an event message becomes the
		/// messages the client made of it (newItems: "Hero" or a resource id, to the new message's id).
		/// </summary>
		private JsonObject ClaimInbox(JsonObject account, JsonObject args)
		{
			JsonObject item = TakeMessage(account, Str(args, "messageId"));
			if (item == null) { return Error("No such message"); }
			JsonObject itemArgs = item["Args"] as JsonObject ?? new JsonObject();
			JsonObject hero = item["Hero"] as JsonObject;
			switch (Str(item, "MessageType"))
			{
				case "ResourceGrant":
					Grant(account, Str(itemArgs, "Resource"), Num(itemArgs, "Quantity"));
					break;
				case "HeroGrant":
					JsonObject data = (hero["PersistentData"] as JsonObject ?? new JsonObject()).DeepClone().AsObject();
					data["EntityId"] = Str(hero, "InstanceId");
					data["EntityTemplateId"] = Str(hero, "Name");
					Obj(Player(account), "Heroes")[Str(hero, "InstanceId")] = data;
					break;
				case "EventGrant":
					foreach (KeyValuePair<string, JsonNode> kv in args["newItems"] as JsonObject ?? new JsonObject())
					{
						JsonObject made = kv.Key == "Hero" ? AddMessage(account, "HeroGrant", new JsonObject())
							: AddMessage(account, "ResourceGrant", new JsonObject { ["Resource"] = kv.Key, ["Quantity"] = itemArgs[kv.Key]?.DeepClone() });
						made["MessageId"] = kv.Value?.ToString();
						made["IsAdminMessage"] = false;
						if (kv.Key == "Hero") { made["Hero"] = hero?.DeepClone(); }
					}
					break;
			}
			// The client keeps its own list (rows hold its messages), so the claim doesn't send the inbox back.
			return Ok(new JsonObject());
		}

		/// <summary>An achievement counter's new value, and the achievements it completed with their grants.</summary>
		private JsonObject UpdateAchievement(JsonObject account, JsonObject args)
		{
			Obj(Player(account), "History")[Str(args, "counterName")] = Num(args, "value");
			foreach (JsonNode id in args["claimed"] as JsonArray ?? new JsonArray()) { Arr(Player(account), "AchievementsClaimed").Add(id?.ToString()); }
			foreach (KeyValuePair<string, JsonNode> kv in args["grants"] as JsonObject ?? new JsonObject()) { Grant(account, kv.Key, ToNum(kv.Value)); }
			return Ok(new JsonObject());
		}

		/// <summary>Opens a chest message: one of the chest's resource grants, the chest consumed.</summary>
		private JsonObject ClaimChest(JsonObject account, JsonObject args)
		{
			JsonObject item = TakeMessage(account, Str(args, "messageId"));
			if (item == null) { return Error("No such message"); }
			string chest = Str(args, "resourceId");
			JsonObject items = new JsonObject();
			JsonObject contents = (seed["Chests"] as JsonObject)?[chest] as JsonObject;
			if (contents != null)
			{
				foreach (KeyValuePair<string, JsonNode> kv in contents)
				{
					int amount = (int)ToNum(kv.Value);
					Grant(account, kv.Key, amount);
					items[kv.Key] = amount;
				}
			}
			return Ok(new JsonObject { ["EntityTemplateId"] = chest, ["Items"] = items });
		}

		/// <summary>Premium pays for the resource at the seed's rate (premium per unit), rounded up; the
		/// first purchase at its first-purchase rate (seed "InitialExchangeRates"), if it has one. The
		/// player's experiment values, where it has them, take the place of either rate.</summary>
		private JsonObject Exchange(JsonObject account, JsonObject args)
		{
			string resource = Str(args, "resource");
			double amount = Num(args, "resourceAmount");
			JsonNode experiment = account["Experiments"]?[resource];
			double rate = Num(seed["ExchangeRates"], resource);
			double initial = Num(seed["InitialExchangeRates"], resource);
			if (initial > 0 && Num(Obj(Player(account), "Counters"), resource + "_purchased_discount") <= 0)
			{
				rate = Num(experiment, "initial_currency_conversion_rate") > 0 ? Num(experiment, "initial_currency_conversion_rate") : initial;
				Count(account, resource + "_purchased_discount", 1);
			}
			else if (Num(experiment, "premium_currency_conversion_rate") > 0)
			{
				rate = Num(experiment, "premium_currency_conversion_rate");
			}
			int cost = (int)Math.Ceiling(amount * (rate > 0 ? rate : 0.01));
			if (Resource(account, "e_resource_premium") < cost) { return Error("Not enough premium currency"); }
			Grant(account, "e_resource_premium", -cost);
			Grant(account, resource, amount);
			return Ok(new JsonObject { ["Cost"] = cost });
		}

		private static JsonObject Hero(JsonObject account, string heroId)
		{
			return Obj(Player(account), "Heroes")[heroId ?? string.Empty] as JsonObject;
		}

		private JsonObject GearEquip(JsonObject account, JsonObject args)
		{
			JsonObject hero = Hero(account, Str(args, "heroId"));
			string gear = Str(args, "gearId");
			if (hero == null) { return Error("No such hero"); }
			if (Resource(account, gear) < 1) { return Error("No gear " + gear); }
			Grant(account, gear, -1);
			JsonArray slots = Arr(Obj(hero, "Stats"), "CurrentEquipment");
			int slot = (int)Num(args, "slot");
			while (slots.Count <= slot) { slots.Add(string.Empty); }
			slots[slot] = gear;
			return Ok(new JsonObject());
		}

		private JsonObject StoreHero(JsonObject account, JsonObject args)
		{
			// entityId is the storage building, residentId the hero moved into it.
			JsonObject hero = Hero(account, Str(args, "residentId"));
			if (hero == null) { return Error("No such hero"); }
			if (Obj(Map(account), "Fixtures")[Str(args, "entityId")] is JsonObject building) { Arr(Obj(building, "Storage"), "Residents").Add(Str(args, "residentId")); }
			JsonObject stats = Obj(hero, "Stats");
			stats["StorageTimestamp"] = Now / 1000;
			stats["StoredFrom"] = Str(args, "sourceBuilding");
			return Ok(new JsonObject());
		}

		/// <summary>A quest of the seed's list that the player isn't running, with heroes of theirs on no other
		/// quest: it starts at the time sent (the device's, no later than now and at most a minute back).</summary>
		private JsonObject StartQuest(JsonObject account, JsonObject args)
		{
			JsonObject quests = Obj(Player(account), "Quests");
			string etId = Str(args, "entityTemplateId") ?? string.Empty;
			if ((seed["Quests"] as JsonObject)?[etId] == null || quests.Any(q => Str(q.Value as JsonObject, "EntityTemplateId") == etId)) { return Error("No such quest"); }
			List<string> busy = quests.SelectMany(q => (q.Value["Quest"]?["Heroes"] as JsonArray ?? new JsonArray()).Select(h => h?.ToString())).ToList();
			JsonArray heroes = args["heroes"] as JsonArray ?? new JsonArray();
			if (heroes.Count == 0 || heroes.Any(h => Hero(account, h?.ToString()) == null || busy.Contains(h?.ToString()))) { return Error("No free hero"); }
			quests[Str(args, "entityId")] = new JsonObject { ["EntityId"] = Str(args, "entityId"), ["EntityTemplateId"] = etId, ["Quest"] = new JsonObject { ["StartTime"] = Math.Clamp(Num(args, "startTime"), Now / 1000 - 60, Now / 1000), ["Heroes"] = heroes.DeepClone() } };
			return Ok(new JsonObject());
		}

		/// <summary>Only a quest the player has whose time (seed "Quests" Duration, seconds) is up: the seed's
		/// rewards for it, the claim count and time, and it ends.</summary>
		private JsonObject CompleteQuest(JsonObject account, JsonObject args)
		{
			JsonObject quest = Obj(Player(account), "Quests")[Str(args, "entityId") ?? string.Empty] as JsonObject;
			string etId = Str(quest, "EntityTemplateId") ?? string.Empty;
			JsonObject template = (seed["Quests"] as JsonObject)?[etId] as JsonObject;
			if (quest == null || template == null) { return Error("No such quest"); }
			if (Num(quest["Quest"] as JsonObject ?? new JsonObject(), "StartTime") + Num(template, "Duration") > Now / 1000) { return Error("Quest not done"); }
			Obj(Player(account), "Quests").Remove(Str(args, "entityId"));
			foreach (var reward in template["Rewards"] as JsonObject ?? new JsonObject()) { Grant(account, reward.Key, ToNum(reward.Value)); }
			Count(account, etId + "_completions", 1);
			Obj(Player(account), "Counters")[etId + "_completetime"] = Now / 1000;
			return Ok(new JsonObject());
		}

		/// <summary>The gems sent for the seconds sent: a quest, a portal's recruit or a hospital's patient is that
		/// much further on.</summary>
		private JsonObject Rush(JsonObject account, JsonObject args)
		{
			double cost = Num(args, "cost"), seconds = Num(args, "seconds");
			JsonObject fixture = Obj(Map(account), "Fixtures")[Str(args, "entityId") ?? string.Empty] as JsonObject;
			JsonObject target; string field;
			switch (Str(args, "kind"))
			{
				case "quest": target = Obj(Player(account), "Quests")[Str(args, "entityId") ?? string.Empty]?["Quest"] as JsonObject; field = "StartTime"; break;
				case "recruit": target = fixture?["Recruitment"] as JsonObject; field = "RecruitmentStartTime"; break;
				case "patient": target = fixture?["Hospital"]?["HospitalBeds"] as JsonObject; field = Str(args, "heroId") ?? string.Empty; break;
				default: return Error("Nothing to rush");
			}
			if (target == null || target[field] == null) { return Error("Nothing to rush"); }
			if (Resource(account, "e_resource_premium") < cost) { return Error("Not enough gems"); }
			Grant(account, "e_resource_premium", -cost);
			target[field] = Num(target, field) - seconds;
			if (Str(args, "kind") == "patient") { Discharge(fixture, field); }
			return Ok(new JsonObject());
		}

		/// <summary>A job rolls one of its loot (seed "Jobs"), counts a try in the player's job history and keeps the
		/// building's fuel as sent.</summary>
		private JsonObject StartJob(JsonObject account, JsonObject args)
		{
			string job = Str(args, "jobEtId") ?? string.Empty;
			JsonArray loot = (seed["Jobs"] as JsonObject)?[job] as JsonArray;
			if (loot == null || loot.Count == 0) { return Error("No such job " + job); }
			string result = loot[new Random().Next(loot.Count)].GetValue<string>();
			if (Obj(Map(account), "Fixtures")[Str(args, "eId") ?? string.Empty] is JsonObject building) { building["BuildingEnergy"] = new JsonObject { ["CompletionTime"] = Num(args, "fuelFullTime") }; }
			Grant(account, result, 1);
			JsonObject history = Obj(Player(account), "JobHistory");
			history[job] = Num(history, job) + 1;
			return Ok(new JsonObject { ["Result"] = result, ["Tries"] = Num(history, job) });
		}

		/// <summary>One claim a server day (the day sent is today's): a new hero, or the resource.</summary>
		private JsonObject ClaimDailyBonus(JsonObject account, JsonObject args)
		{
			JsonObject counters = Obj(Player(account), "Counters");
			double day = Num(args, "day");
			if (day != Math.Floor(Now / 86400000d) || Num(counters, "daily_bonus_last_day") >= day) { return Error("Already claimed"); }
			if (args["hero"] is JsonObject hero) { Obj(Player(account), "Heroes")[Str(hero, "EntityId")] = hero.DeepClone(); }
			else { Grant(account, Str(args, "key"), Num(args, "quantity")); }
			counters["daily_bonus_last_day"] = day;
			Count(account, "daily_bonus_days", 1);
			return Ok(new JsonObject());
		}

		/// <summary>The hero is the player's, or still the building's recruit.</summary>
		private JsonObject NameHero(JsonObject account, JsonObject args)
		{
			JsonObject hero = Hero(account, Str(args, "entityId"));
			JsonObject recruit = (Obj(Map(account), "Fixtures")[Str(args, "buildingId") ?? string.Empty] as JsonObject)?["Recruitment"]?["HeroResult"] as JsonObject;
			hero = hero ?? (recruit != null && Str(recruit, "EntityId") == Str(args, "entityId") ? recruit : null);
			if (hero == null || string.IsNullOrEmpty(Str(args, "customName"))) { return Error("No such hero"); }
			Obj(hero, "Stats")["CustomName"] = Str(args, "customName");
			return Ok(new JsonObject());
		}

		/// <summary>Two of the player's heroes at a portal holding no recruit: the cost sent is paid and a new
		/// level-1 hero of one of their kinds becomes the building's recruit.</summary>
		private JsonObject StartRecruiting(JsonObject account, JsonObject args)
		{
			JsonObject building = Obj(Map(account), "Fixtures")[Str(args, "buildingId") ?? string.Empty] as JsonObject;
			if (building == null || building["Recruitment"]?["HeroResult"] != null) { return Error("No free portal"); }
			List<JsonObject> heroes = (args["heroes"] as JsonArray ?? new JsonArray()).Select(h => Hero(account, h?.ToString())).ToList();
			if (heroes.Count != 2 || heroes.Contains(null)) { return Error("No such hero"); }
			JsonObject cost = args["cost"] as JsonObject ?? new JsonObject();
			if (cost.Any(price => Resource(account, price.Key) < ToNum(price.Value))) { return Error("Not enough resources"); }
			foreach (var price in cost) { Grant(account, price.Key, -ToNum(price.Value)); }
			JsonObject hero = new JsonObject { ["EntityId"] = Guid.NewGuid().ToString("N"), ["EntityTemplateId"] = Str(heroes[new Random().Next(2)], "EntityTemplateId"), ["Stats"] = new JsonObject { ["Level"] = 1 } };
			building["Recruitment"] = new JsonObject { ["RecruitmentStartTime"] = Now / 1000, ["Heroes"] = args["heroes"].DeepClone(), ["HeroResult"] = hero };
			return Ok(new JsonObject { ["Recruitment"] = building["Recruitment"].DeepClone() });
		}

		/// <summary>One item for the recipe's cost sent, when the player holds it.</summary>
		private JsonObject Craft(JsonObject account, JsonObject args)
		{
			JsonObject cost = args["cost"] as JsonObject ?? new JsonObject();
			if (cost.Any(price => Resource(account, price.Key) < ToNum(price.Value))) { return Error("Not enough resources"); }
			foreach (var price in cost) { Grant(account, price.Key, -ToNum(price.Value)); }
			Grant(account, Str(args, "proposedEtID"), 1);
			return Ok(new JsonObject { ["Count"] = Resource(account, Str(args, "proposedEtID")) });
		}

		/// <summary>A patient whose injury time (seed "InjuryTimes" by its severity, seconds) is up leaves its bed.</summary>
		private JsonObject HealHero(JsonObject account, JsonObject args)
		{
			JsonObject hospital = Obj(Map(account), "Fixtures")[Str(args, "hospitalId") ?? string.Empty] as JsonObject;
			string hero = Str(args, "heroId") ?? string.Empty;
			JsonObject beds = hospital?["Hospital"]?["HospitalBeds"] as JsonObject;
			if (beds?[hero] == null) { return Error("No such patient"); }
			string severity = hospital["Hospital"]["Severities"]?[hero]?.ToString() ?? string.Empty;
			if (Num(beds, hero) + ToNum((seed["InjuryTimes"] as JsonObject)?[severity]) > Now / 1000) { return Error("Still healing"); }
			Discharge(hospital, hero);
			return Ok(new JsonObject());
		}

		private static void Discharge(JsonObject hospital, string hero)
		{
			(hospital["Hospital"]["HospitalBeds"] as JsonObject).Remove(hero);
			(hospital["Hospital"]["Severities"] as JsonObject)?.Remove(hero);
		}

		/// <summary>A portal's recruit whose time (seed "RecruitmentTime", seconds) is up joins the player's heroes.</summary>
		private JsonObject CollectRecruit(JsonObject account, JsonObject args)
		{
			JsonObject recruitment = (Obj(Map(account), "Fixtures")[Str(args, "buildingId") ?? string.Empty] as JsonObject)?["Recruitment"] as JsonObject;
			JsonObject hero = recruitment?["HeroResult"] as JsonObject;
			if (hero == null) { return Error("No recruit"); }
			if (Num(recruitment, "RecruitmentStartTime") + ToNum(seed["RecruitmentTime"]) > Now / 1000) { return Error("Recruit not done"); }
			Obj(Player(account), "Heroes")[Str(hero, "EntityId")] = hero.DeepClone();
			(Obj(Map(account), "Fixtures")[Str(args, "buildingId")] as JsonObject).Remove("Recruitment");
			return Ok(new JsonObject());
		}

		private JsonObject PickHero(JsonObject account, JsonObject args)
		{
			JsonObject hero = args["hero"] as JsonObject;
			if (hero == null || Str(hero, "EntityId") == null) { return Error("No hero"); }
			Obj(Player(account), "Heroes")[Str(hero, "EntityId")] = hero.DeepClone();
			Player(account)["InitialHero"] = Str(hero, "EntityId");
			Player(account)["HasCompletedFTUE"] = true;
			Count(account, Str(args, "counter") ?? "HouseOfIntellectUnlocked", 1);
			return Ok(new JsonObject());
		}

		private JsonObject Purchase(JsonObject account, JsonObject args)
		{
			JsonObject cost = args["cost"] as JsonObject ?? new JsonObject();
			foreach (var price in cost)
			{
				if (Resource(account, price.Key) < ToNum(price.Value)) { return Error("Not enough " + price.Key); }
			}
			foreach (var price in cost) { Grant(account, price.Key, -ToNum(price.Value)); }
			foreach (var r in args["refill"] as JsonObject ?? new JsonObject()) { Grant(account, r.Key, ToNum(r.Value)); }
			double shield = Num(args, "shieldSeconds");
			if (shield > 0)
			{
				account["ShieldUntil"] = Math.Max(Num(account, "ShieldUntil"), Now) + shield * 1000;
				Player(account)["ShieldEndTime"] = Num(account, "ShieldUntil") / 1000;
			}
			if (args["fixture"] is JsonObject fixture) { Obj(Map(account), "Fixtures")[Str(fixture, "EntityId")] = fixture.DeepClone(); }
			// An item with loot (seed "ShopLoot", a crate) rolls one of its grants.
			JsonObject items = new JsonObject();
			JsonArray loot = (seed["ShopLoot"] as JsonObject)?[Str(args, "entityId") ?? string.Empty] as JsonArray;
			if (loot != null && loot.Count > 0)
			{
				foreach (var kv in (JsonObject)loot[new Random().Next(loot.Count)]) { Grant(account, kv.Key, ToNum(kv.Value)); items[kv.Key] = ToNum(kv.Value); }
			}
			Count(account, "purchased_" + Str(args, "entityId"), 1);
			JsonObject reply = Sync(account);
			reply["result"] = new JsonObject { ["Items"] = items };
			return reply;
		}

		/// <summary>A store order paid on the device, once by its transaction id: the pack's premium
		/// currency granted and the order kept.</summary>
		private JsonObject VerifyPurchase(JsonObject account, JsonObject args)
		{
			JsonObject orders = Obj(account, "PurchaseOrders");
			string id = Str(args, "transactionId") ?? string.Empty;
			if (orders[id] != null) { return Error("Order already processed"); }
			orders[id] = new JsonObject { ["TransactionId"] = id, ["Sku"] = Str(args, "sku"), ["verified"] = true, ["Date"] = Now / 1000 };
			Grant(account, "e_resource_premium", Num(args, "premium"));
			JsonObject reply = Sync(account);
			reply["result"] = new JsonObject { ["Order"] = orders[id].DeepClone() };
			return reply;
		}

		private JsonObject ViewUser(JsonObject account, JsonObject args)
		{
			JsonObject other = Account(Str(args, "userId"));
			if (other == null) { return Error("No such player"); }
			return Ok(new JsonObject { ["Player"] = PlayerState(other), ["Map"] = MapState(other), ["Rank"] = Num(args, "rank") });
		}

		private JsonObject StartDefending(JsonObject account, JsonObject args)
		{
			JsonObject building = Obj(Map(account), "Fixtures")[Str(args, "buildingId") ?? string.Empty] as JsonObject;
			if (building == null) { return Error("No such building"); }
			JsonArray heroes = new JsonArray();
			foreach (string key in new[] { "leaderIds", "troopIds" })
			{
				foreach (JsonNode id in (args[key] as JsonArray) ?? new JsonArray()) { heroes.Add(id.ToString()); }
			}
			Obj(building, "Defensive")["HeroIds"] = heroes;
			Player(account)["DefenseLeaders"] = args["leaderIds"]?.DeepClone();
			Player(account)["DefenseTroops"] = args["troopIds"]?.DeepClone();
			return Ok(new JsonObject());
		}
	}
}
