// Stand-in for the game's server: guilds (create, search, join or request, roles, kick, leave,
// MOTD, edits, recommendations), in the data shapes that Guild, GuildDigest and GuildMember read.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		private JsonObject Guild(string id) { return guilds.FirstOrDefault(g => Str(g, "Id") == id); }

		private JsonObject GuildOf(JsonObject account)
		{
			string me = Str(account, "UserId");
			return guilds.FirstOrDefault(g => Arr(g, "Roster").Any(m => Str(m, "PlayerId") == me));
		}

		private static JsonObject Member(JsonObject guild, string userId)
		{
			return Arr(guild, "Roster").FirstOrDefault(m => Str(m, "PlayerId") == userId) as JsonObject;
		}

		private double GuildTrophies(JsonObject guild)
		{
			return Arr(guild, "Roster").Sum(m => { JsonObject a = Account(Str(m, "PlayerId")); return a == null ? 0 : Trophies(a); });
		}

		private JsonObject Digest(JsonObject guild)
		{
			JsonObject master = Arr(guild, "Roster").FirstOrDefault(m => Str(m, "Role") == "MASTER") as JsonObject;
			JsonObject d = new JsonObject { ["NumberOfMembers"] = Arr(guild, "Roster").Count, ["TotalTrophies"] = GuildTrophies(guild) };
			foreach (string key in new[] { "Id", "Name", "Description", "HeraldShapeChoice", "HeraldColorChoice", "HeraldForegoundColorChoice", "Level", "MaxCapacity", "MinTrophies", "JoinPolicy" })
			{
				d[key] = guild[key]?.DeepClone();
			}
			d["LeaderName"] = master == null ? null : Str(Player(Account(Str(master, "PlayerId"))), "ScreenName");
			return d;
		}

		/// <summary>The guild with each roster entry filled from its player, and the members' social
		/// data by id (Guild.loadFromServerData's two arguments).</summary>
		private JsonObject FullGuild(JsonObject guild)
		{
			JsonObject data = guild.DeepClone().AsObject();
			data["TotalTrophies"] = GuildTrophies(guild);
			data["Wallet"] = new JsonObject { ["e_resource_guild_capacity"] = Num(guild, "MaxCapacity") };
			JsonObject social = new JsonObject();
			foreach (JsonNode m in Arr(data, "Roster").Concat(Arr(data, "PendingInvites")))
			{
				JsonObject a = Account(Str(m, "PlayerId"));
				if (a == null) { continue; }
				m["PlayerScreenName"] = Str(Player(a), "ScreenName");
				m["TrophyCount"] = Trophies(a);
				m["Power"] = Num(Player(a), "Power");
				m["PlayerLevel"] = Num(Player(a), "Level");
				m["LastSeen"] = (long)(Num(a, "LastSeen") / 1000);
				social[Str(m, "PlayerId")] = Social(a);
			}
			return new JsonObject { ["Guild"] = data, ["Roster"] = social };
		}

		private JsonObject CreateGuild(JsonObject account, JsonObject args)
		{
			string name = Str(args, "name");
			if (string.IsNullOrWhiteSpace(name)) { return Error("A guild needs a name"); }
			if (guilds.Any(g => string.Equals(Str(g, "Name"), name, StringComparison.OrdinalIgnoreCase))) { return Error("Name taken"); }
			if (GuildOf(account) != null) { return Error("Already in a guild"); }
			string id = "g" + Guid.NewGuid().ToString("N").Substring(0, 10);
			JsonObject guild = new JsonObject
			{
				["Id"] = id,
				["Name"] = name,
				["Description"] = Str(args, "missionDescription"),
				["HeraldShapeChoice"] = Str(args, "icon"),
				["HeraldColorChoice"] = Str(args, "banner"),
				["HeraldForegoundColorChoice"] = Str(args, "iconColor"),
				["Background"] = Str(args, "background"),
				["JoinPolicy"] = Str(args, "visibility"),
				["MinTrophies"] = Num(args, "minTrophies"),
				["Level"] = 1,
				["MaxCapacity"] = 30,
				["MOTD"] = string.Empty,
				["ChatChannel"] = "guild_" + id,
				["CreatedOn"] = Now,
				["Roster"] = new JsonArray(new JsonObject { ["PlayerId"] = Str(account, "UserId"), ["Role"] = "MASTER", ["JoinedOn"] = Now }),
				["PendingInvites"] = new JsonArray(),
			};
			guilds.Add(guild);
			return Ok(FullGuild(guild));
		}

		/// <summary>Open guilds with room that the player may join, by id.</summary>
		private JsonObject Recommend(JsonObject account, JsonObject args)
		{
			JsonObject mine = GuildOf(account);
			JsonObject results = new JsonObject();
			foreach (JsonObject g in guilds.Where(g => g != mine && Str(g, "JoinPolicy") == "Open" && Arr(g, "Roster").Count < Num(g, "MaxCapacity") && Num(g, "MinTrophies") <= Trophies(account)))
			{
				results[Str(g, "Id")] = Digest(g);
			}
			return Ok(new JsonObject { ["Guilds"] = results });
		}

		/// <summary>An open guild takes the player at once ("OK"), another one records a request
		/// ("Pending"); "Full" or "Trophies" when the player can't join.</summary>
		private JsonObject JoinGuild(JsonObject account, JsonObject args)
		{
			JsonObject guild = Guild(Str(args, "guildId"));
			if (guild == null) { return Error("No such guild"); }
			if (GuildOf(account) != null) { return Error("Already in a guild"); }
			string me = Str(account, "UserId");
			string result;
			if (Arr(guild, "Roster").Count >= Num(guild, "MaxCapacity")) { result = "Full"; }
			else if (Trophies(account) < Num(guild, "MinTrophies")) { result = "Trophies"; }
			else if (Str(guild, "JoinPolicy") == "Open")
			{
				Arr(guild, "Roster").Add(new JsonObject { ["PlayerId"] = me, ["Role"] = "MEMBER", ["JoinedOn"] = Now });
				result = "OK";
			}
			else
			{
				if (!Arr(guild, "PendingInvites").Any(p => Str(p, "PlayerId") == me))
				{
					Arr(guild, "PendingInvites").Add(new JsonObject { ["PlayerId"] = me, ["JoinedOn"] = Now });
					Arr(Player(account), "GuildInviteSent").Add(Str(guild, "Id"));
				}
				result = "Pending";
			}
			JsonObject reply = result == "OK" ? FullGuild(guild) : new JsonObject();
			reply["Result"] = result;
			return Ok(reply);
		}

		private void RemoveMember(JsonObject guild, string userId)
		{
			JsonObject member = Member(guild, userId);
			Arr(guild, "Roster").Remove(member);
			if (Arr(guild, "Roster").Count == 0) { guilds.Remove(guild); return; }
			// A guild that loses its master gets the longest-serving officer, or member, as master.
			if (Str(member, "Role") == "MASTER")
			{
				JsonNode next = Arr(guild, "Roster").OrderBy(m => Str(m, "Role") == "OFFICER" ? 0 : 1).ThenBy(m => Num(m, "JoinedOn")).First();
				next["Role"] = "MASTER";
			}
		}

		private static int Rank(string role) { return role == "MASTER" ? 2 : role == "OFFICER" ? 1 : 0; }

		/// <summary>Only a higher rank may act on a member. Promoting an officer hands over mastership
		/// ("ABDICATED"); the actor becomes an officer.</summary>
		private JsonObject RoleChange(JsonObject account, JsonObject args, bool promote)
		{
			JsonObject guild = GuildOf(account);
			JsonObject me = guild == null ? null : Member(guild, Str(account, "UserId"));
			JsonObject target = guild == null ? null : Member(guild, Str(args["member"], "UserId"));
			if (target == null) { return Ok(new JsonObject { ["Result"] = "NotMember" }); }
			string role = Str(target, "Role");
			if (Rank(Str(me, "Role")) <= Rank(role)) { return Ok(new JsonObject { ["Result"] = "NotAllowed" }); }
			string result = "OK";
			if (!promote) { target["Role"] = "MEMBER"; }
			else if (role == "MEMBER") { target["Role"] = "OFFICER"; }
			else
			{
				target["Role"] = "MASTER";
				me["Role"] = "OFFICER";
				result = "ABDICATED";
			}
			return Ok(new JsonObject { ["Result"] = result });
		}

		private JsonObject Kick(JsonObject account, JsonObject args)
		{
			JsonObject guild = GuildOf(account);
			JsonObject me = guild == null ? null : Member(guild, Str(account, "UserId"));
			JsonObject target = guild == null ? null : Member(guild, Str(args["member"], "UserId"));
			if (target == null) { return Ok(new JsonObject { ["Result"] = "NotMember" }); }
			if (Rank(Str(me, "Role")) <= Rank(Str(target, "Role"))) { return Ok(new JsonObject { ["Result"] = "NotAllowed" }); }
			RemoveMember(guild, Str(target, "PlayerId"));
			return Ok(new JsonObject { ["Result"] = "OK" });
		}

		private JsonObject Invite(JsonObject account, JsonObject args, bool approve)
		{
			JsonObject guild = GuildOf(account);
			string userId = Str(args["invite"], "UserId");
			if (guild == null || Rank(Str(Member(guild, Str(account, "UserId")), "Role")) < 1) { return Ok(new JsonObject { ["Result"] = "NotAllowed" }); }
			if (Member(guild, userId) != null) { return Ok(new JsonObject { ["Result"] = "AlreadyAccepted" }); }
			JsonNode request = Arr(guild, "PendingInvites").FirstOrDefault(p => Str(p, "PlayerId") == userId);
			if (request == null) { return Ok(new JsonObject { ["Result"] = "NoRequest" }); }
			Arr(guild, "PendingInvites").Remove(request);
			JsonObject applicant = Account(userId);
			Arr(Player(applicant), "GuildInviteSent").Remove(Arr(Player(applicant), "GuildInviteSent").FirstOrDefault(g => g.ToString() == Str(guild, "Id")));
			if (approve)
			{
				if (GuildOf(applicant) != null) { return Ok(new JsonObject { ["Result"] = "InAnotherGuild" }); }
				Arr(guild, "Roster").Add(new JsonObject { ["PlayerId"] = userId, ["Role"] = "MEMBER", ["JoinedOn"] = Now });
			}
			return Ok(new JsonObject { ["Result"] = "OK" });
		}

		/// <summary>The master or an officer changes the guild's sigil, description, policy and honor needed.</summary>
		private JsonObject EditGuild(JsonObject account, JsonObject args)
		{
			JsonObject guild = GuildOf(account);
			if (guild == null || Rank(Str(Member(guild, Str(account, "UserId")), "Role")) < 1) { return Error("Only officers may edit the guild"); }
			guild["HeraldShapeChoice"] = Str(args, "icon");
			guild["HeraldColorChoice"] = Str(args, "banner");
			guild["HeraldForegoundColorChoice"] = Str(args, "iconColor");
			guild["Description"] = Str(args, "missionDescription");
			guild["JoinPolicy"] = Str(args, "visibility");
			guild["MinTrophies"] = Num(args, "minTrophies");
			return Ok(FullGuild(guild));
		}

		private JsonObject EditMotd(JsonObject account, JsonObject args)
		{
			JsonObject guild = GuildOf(account);
			if (guild == null || Rank(Str(Member(guild, Str(account, "UserId")), "Role")) < 1) { return Error("Only officers may edit the message of the day"); }
			guild["MOTD"] = Str(args, "message");
			return Ok(new JsonObject { ["Result"] = "OK" });
		}
	}
}
