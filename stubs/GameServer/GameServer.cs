// Stand-in for the game's server: an in-memory HTTP server on 127.0.0.1, seeded from seed.json.
// POST /login (form: UserId, AuthToken, DeviceId) answers the player's state, server time and a
// session id; POST /transaction (JSON, gzip or plain: Type, SessionId, Args) runs one transaction
// on the state it holds; POST /log keeps the client's log batch.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		private HttpListener listener;
		private readonly object gate = new object();
		private readonly JsonObject seed;
		private readonly List<JsonObject> accounts = new List<JsonObject>();
		private readonly List<JsonObject> guilds = new List<JsonObject>();
		private readonly Dictionary<string, JsonObject> sessions = new Dictionary<string, JsonObject>();
		private readonly Dictionary<string, JsonObject> blobs = new Dictionary<string, JsonObject>();
		private readonly HashSet<string> inventoryItems = new HashSet<string>();
		private readonly HashSet<string> knownDevices = new HashSet<string>();

		/// <summary>The log batches that clients posted to /log, one form a batch.</summary>
		public readonly List<Dictionary<string, string>> Logs = new List<Dictionary<string, string>>();
		/// <summary>Added to the real clock, so the server's time can differ from the client's.</summary>
		public long ClockOffsetMs;
		public string NewDevicesPlayAs;

		public long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + ClockOffsetMs; } }

		public GameServer(string seedPath = null)
		{
			seedPath = seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
			seed = JsonNode.Parse(File.ReadAllText(seedPath)).AsObject();
			foreach (JsonNode a in seed["Players"].AsArray()) { accounts.Add(a.DeepClone().AsObject()); }
			foreach (JsonNode g in seed["Guilds"].AsArray()) { guilds.Add(g.DeepClone().AsObject()); }
			foreach (JsonNode n in seed["InventoryItems"]?.AsArray() ?? new JsonArray()) { inventoryItems.Add(n.GetValue<string>()); }
		}

		public static GameServer Start(int port, string seedPath = null)
		{
			GameServer server = new GameServer(seedPath);
			server.listener = new HttpListener();
			server.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			server.listener.Prefixes.Add("http://localhost:" + port + "/");
			server.listener.Start();
			new Thread(server.Serve) { IsBackground = true, Name = "GameServer" }.Start();
			return server;
		}

		public void Stop()
		{
			if (listener != null) { listener.Close(); listener = null; }
		}

		private void Serve()
		{
			HttpListener l = listener;
			while (l != null && l.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = l.GetContext(); } catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
			}
		}

		private void Answer(HttpListenerContext ctx)
		{
			string body;
			try
			{
				byte[] raw = ReadAll(ctx.Request.InputStream);
				JsonObject reply;
				lock (gate) { reply = Route(ctx.Request.Url.AbsolutePath.Trim('/'), raw, ctx.Request.ContentType); }
				body = reply.ToJsonString();
			}
			catch (Exception ex)
			{
				body = Error(ex.Message).ToJsonString();
			}
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			try
			{
				ctx.Response.ContentType = "application/json; charset=utf-8";
				ctx.Response.ContentLength64 = bytes.Length;
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.Close();
			}
			catch (Exception)
			{
				// Stopped while answering: the client is gone with the listener.
			}
		}

		private static byte[] ReadAll(Stream s)
		{
			using (MemoryStream m = new MemoryStream()) { s.CopyTo(m); return m.ToArray(); }
		}

		private JsonObject Route(string path, byte[] raw, string contentType)
		{
			switch (path)
			{
			case "login": return Login(Form(raw));
			case "log":
				Logs.Add(Form(raw));
				return Ok(new JsonObject());
			case "transaction": return Transaction(Body(raw));
			case "chat": return Chat(Form(raw));
			default: return Error("Unknown path " + path);
			}
		}

		private static Dictionary<string, string> Form(byte[] raw)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (string pair in Encoding.UTF8.GetString(raw).Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				form[key] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
			return form;
		}

		/// <summary>A transaction body is JSON, gzipped when it starts with the gzip magic bytes.</summary>
		private static JsonObject Body(byte[] raw)
		{
			if (raw.Length > 2 && raw[0] == 0x1f && raw[1] == 0x8b)
			{
				using (GZipStream gz = new GZipStream(new MemoryStream(raw), CompressionMode.Decompress))
				{
					raw = ReadAll(gz);
				}
			}
			return JsonNode.Parse(Encoding.UTF8.GetString(raw)).AsObject();
		}

		private JsonObject Ok(JsonObject result)
		{
			return new JsonObject { ["status"] = "ok", ["serverTime"] = Now, ["result"] = result };
		}

		private JsonObject Error(string message)
		{
			return new JsonObject { ["status"] = "error", ["error"] = message, ["serverTime"] = Now };
		}

		// ---- login --------------------------------------------------------------------------

		private JsonObject Login(Dictionary<string, string> form)
		{
			string userId, token, device;
			form.TryGetValue("UserId", out userId);
			form.TryGetValue("AuthToken", out token);
			form.TryGetValue("DeviceId", out device);
			JsonObject account = accounts.FirstOrDefault(a => !string.IsNullOrEmpty(userId) && Str(a, "UserId") == userId);
			if (account != null && Str(account, "AuthToken") != token)
			{
				return Error("Bad credentials");
			}
			// A device that signed in before and sends no account has forgotten it: it gets a new one.
			bool newDevice = !knownDevices.Contains(device ?? string.Empty);
			if (account == null && newDevice && !string.IsNullOrEmpty(device))
			{
				account = accounts.FirstOrDefault(a => Str(a, "DeviceId") == device);
			}
			if (account == null && newDevice && NewDevicesPlayAs != null)
			{
				account = accounts.FirstOrDefault(a => Str(a, "UserId") == NewDevicesPlayAs);
			}
			if (account == null)
			{
				account = NewAccount(device);
			}
			knownDevices.Add(device ?? string.Empty);
			string sessionId = Guid.NewGuid().ToString("N");
			sessions[sessionId] = account;
			account["LastSeen"] = Now;
			JsonObject player = Player(account);
			player["LastLoginDate"] = Now;
			JsonObject reply = Ok(new JsonObject());
			reply["sessionId"] = sessionId;
			reply["userId"] = Str(account, "UserId");
			reply["authToken"] = Str(account, "AuthToken");
			reply["screenName"] = Str(player, "ScreenName");
			reply["player"] = PlayerState(account);
			reply["map"] = MapState(account);
			reply["inbox"] = Inbox(account).DeepClone();
			reply["experiments"] = account["Experiments"]?.DeepClone() ?? new JsonObject();
			return reply;
		}

		private JsonObject NewAccount(string device)
		{
			string id = "u" + (accounts.Count + 1) + Guid.NewGuid().ToString("N").Substring(0, 6);
			JsonObject account = seed["NewPlayer"].DeepClone().AsObject();
			account["UserId"] = id;
			account["AuthToken"] = Guid.NewGuid().ToString("N");
			account["DeviceId"] = device ?? string.Empty;
			JsonObject player = Player(account);
			player["ScreenName"] = "Player" + accounts.Count;
			player["InstallDate"] = Now / 1000;
			accounts.Add(account);
			return account;
		}

		/// <summary>The player as the client loads it: the stored state plus its guild membership.</summary>
		private JsonNode PlayerState(JsonObject account)
		{
			JsonObject player = Player(account).DeepClone().AsObject();
			player["Heroes"] = Values(player["Heroes"]);
			player["Inventory"] = Values(player["Inventory"]);
			JsonObject guild = GuildOf(account);
			if (guild != null)
			{
				player["GuildMembership"] = Digest(guild);
				player["Guild"] = FullGuild(guild);
			}
			return player;
		}

		/// <summary>The map as the client loads it: its fixtures as a list.</summary>
		private static JsonNode MapState(JsonObject account)
		{
			JsonObject map = Map(account).DeepClone().AsObject();
			map["Fixtures"] = Values(map["Fixtures"]);
			return map;
		}

		/// <summary>
		/// The entities of an object keyed by id, as the client's list of { InstanceId, Name,
		/// PersistentData: { component data } } (the server keeps them by id, flat).
		/// </summary>
		private static JsonArray Values(JsonNode byId)
		{
			JsonArray list = new JsonArray();
			if (byId is JsonObject)
			{
				foreach (KeyValuePair<string, JsonNode> e in byId.AsObject())
				{
					JsonObject data = e.Value.DeepClone().AsObject();
					string id = Str(data, "EntityId"), template = Str(data, "EntityTemplateId");
					data.Remove("EntityId");
					data.Remove("EntityTemplateId");
					list.Add(new JsonObject { ["InstanceId"] = id, ["Name"] = template, ["PersistentData"] = data });
				}
			}
			return list;
		}

		// ---- transactions -------------------------------------------------------------------

		private JsonObject Transaction(JsonObject request)
		{
			JsonObject account;
			if (!sessions.TryGetValue(Str(request, "SessionId") ?? string.Empty, out account))
			{
				return Error("Invalid session");
			}
			account["LastSeen"] = Now;
			JsonObject args = request["Args"] as JsonObject ?? new JsonObject();
			string type = Str(request, "Type");
			Func<JsonObject, JsonObject, JsonObject> handler;
			if (!Handlers().TryGetValue(type ?? string.Empty, out handler))
			{
				return Error("Unknown transaction " + type);
			}
			return handler(account, args);
		}

		// ---- state helpers ------------------------------------------------------------------

		private static string Str(JsonNode o, string key)
		{
			JsonNode v = o == null ? null : o[key];
			return v == null ? null : v.ToString();
		}

		private static double Num(JsonNode o, string key)
		{
			return ToNum(o == null ? null : o[key]);
		}

		private static double ToNum(JsonNode v)
		{
			return v == null ? 0 : double.Parse(v.GetValueKind() == System.Text.Json.JsonValueKind.String ? v.ToString() : v.ToJsonString(), System.Globalization.CultureInfo.InvariantCulture);
		}

		private static JsonObject Obj(JsonObject o, string key)
		{
			if (!(o[key] is JsonObject)) { o[key] = new JsonObject(); }
			return o[key].AsObject();
		}

		private static JsonArray Arr(JsonObject o, string key)
		{
			if (!(o[key] is JsonArray)) { o[key] = new JsonArray(); }
			return o[key].AsArray();
		}

		private static JsonObject Player(JsonObject account) { return Obj(account, "Player"); }
		private static JsonObject Map(JsonObject account) { return Obj(account, "Map"); }
		private static JsonArray Inbox(JsonObject account) { return Arr(account, "Inbox"); }

		private JsonObject Account(string userId)
		{
			return accounts.FirstOrDefault(a => Str(a, "UserId") == userId);
		}

		private double Resource(JsonObject account, string name)
		{
			string key;
			JsonObject stock = Stock(account, name, out key);
			Regen(account, name, stock, key);
			return Num(stock, key);
		}

		private void Grant(JsonObject account, string name, double amount)
		{
			string key;
			JsonObject stock = Stock(account, name, out key);
			Regen(account, name, stock, key);
			stock[key] = Math.Max(0, Num(stock, key) + amount);
		}

		/// <summary>A resource that comes back by itself (seed "Regen": its cap, which it starts at, and
		/// its regen seconds), by the rule of the device's Player.ApplyRegen: each whole period since its
		/// ticker (player "Tickers") adds a unit up to the cap; the ticker restarts while it is full.</summary>
		private void Regen(JsonObject account, string name, JsonObject stock, string key)
		{
			JsonNode rule = (seed["Regen"] as JsonObject)?[name];
			if (rule == null) { return; }
			JsonObject tickers = Obj(Player(account), "Tickers");
			double max = Num(rule, "MaxQuantity"), period = Num(rule, "RegenDurationSecondsBase") * 1000;
			double value = stock[key] == null ? max : Num(stock, key);
			if (value >= max || tickers[name] == null)
			{
				tickers[name] = Now;
			}
			else
			{
				double last = Num(tickers, name), added = Math.Min(Math.Floor((Now - last) / period), max - value);
				if (added > 0)
				{
					tickers[name] = value + added >= max ? Now : last + added * period;
					value += added;
				}
			}
			stock[key] = value;
		}

		/// <summary>Where a resource is kept: the wallet, or for an inventory item (seed "InventoryItems") its entity in the inventory.</summary>
		private JsonObject Stock(JsonObject account, string name, out string key)
		{
			key = "Quantity";
			if (!inventoryItems.Contains(name)) { key = name; return Obj(Player(account), "Wallet"); }
			JsonObject item = Obj(Obj(Player(account), "Inventory"), name);
			item["EntityId"] = name;
			item["EntityTemplateId"] = name;
			return Obj(item, "Resource");
		}

		private static void Count(JsonObject account, string counter, double amount)
		{
			JsonObject counters = Obj(Player(account), "Counters");
			counters[counter] = Num(counters, counter) + amount;
		}

		private double Trophies(JsonObject account) { return Resource(account, "e_resource_pvp_trophy"); }

		/// <summary>Each event key's score: the sum of the player's event resources under that key.</summary>
		private static JsonObject EventScores(JsonObject account)
		{
			JsonObject scores = new JsonObject();
			foreach (KeyValuePair<string, JsonNode> kv in Obj(Player(account), "EventResources"))
			{
				scores[kv.Key] = (kv.Value as JsonObject ?? new JsonObject()).Sum(r => ToNum(r.Value));
			}
			return scores;
		}

		/// <summary>The leaderboard and roster view of a player (PlayerSocial's fields).</summary>
		private JsonObject Social(JsonObject account)
		{
			JsonObject player = Player(account);
			JsonObject counters = Obj(player, "Counters");
			JsonObject social = new JsonObject
			{
				["PlayerId"] = Str(account, "UserId"),
				["ScreenName"] = Str(player, "ScreenName"),
				["Trophies"] = Trophies(account),
				["Power"] = Num(player, "Power"),
				["Level"] = Num(player, "Level"),
				["LastLoginDate"] = Num(player, "LastLoginDate"),
				["PVPAttackWins"] = Num(counters, "PVPAttackWins"),
				["PVPDefenseWins"] = Num(counters, "pvp_defense_wins"),
				["EventScores"] = EventScores(account),
			};
			JsonObject guild = GuildOf(account);
			if (guild != null)
			{
				social["GuildId"] = Str(guild, "Id");
				social["GuildName"] = Str(guild, "Name");
				social["HeraldShapeChoice"] = Str(guild, "HeraldShapeChoice");
				social["HeraldColorChoice"] = Str(guild, "HeraldColorChoice");
				social["HeraldForegoundColorChoice"] = Str(guild, "HeraldForegoundColorChoice");
			}
			return social;
		}

		/// <summary>Sorted by score, highest first; Rank is one-based.</summary>
		private static JsonObject Board(List<JsonObject> rows, Func<JsonObject, double> score, Func<JsonObject, bool> isMe, int size = 10)
		{
			List<JsonObject> sorted = rows.OrderByDescending(score).ToList();
			int mine = sorted.FindIndex(r => isMe(r));
			int from = Math.Max(0, mine - 2);
			JsonArray top = new JsonArray(), near = new JsonArray();
			foreach (JsonObject r in sorted.Take(size)) { top.Add(r); }
			if (mine >= 0)
			{
				foreach (JsonObject r in sorted.Skip(from).Take(5)) { near.Add(r.DeepClone()); }
			}
			return new JsonObject { ["Top"] = top, ["Neighbors"] = near, ["Rank"] = mine < 0 ? -1 : from + 1, ["MyRank"] = mine + 1 };
		}
	}
}
