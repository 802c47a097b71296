// Stand-in for the game's server: the town's harvest and upgrade transactions, kept on the map it holds.
using System.Text.Json.Nodes;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		private static JsonObject Fixture(JsonObject account, JsonObject args)
		{
			return Obj(Map(account), "Fixtures")[Str(args, "entityId") ?? string.Empty] as JsonObject;
		}

		private JsonObject Harvest(JsonObject account, JsonObject args)
		{
			JsonObject fixture = Fixture(account, args);
			if (fixture == null) { return Error("No such building"); }
			Grant(account, Str(args, "resource"), Num(args, "amount"));
			Obj(fixture, "Harvest")["LastHarvestTime"] = Num(args, "lastHarvestTime");
			if (args["eventResources"] is JsonObject events) { Player(account)["EventResources"] = events.DeepClone(); }
			return Ok(new JsonObject());
		}

		private JsonObject StartUpgrade(JsonObject account, JsonObject args)
		{
			JsonObject fixture = Fixture(account, args);
			if (fixture == null) { return Error("No such building"); }
			foreach (var cost in args["cost"] as JsonObject ?? new JsonObject()) { Grant(account, cost.Key, -ToNum(cost.Value)); }
			JsonObject upgrade = Obj(fixture, "Upgrade");
			upgrade["UpgradeLevel"] = System.Math.Max(1, Num(upgrade, "UpgradeLevel"));
			upgrade["UpgradeCompleteTime"] = Num(args, "upgradeCompleteTime");
			return Ok(new JsonObject());
		}

		/// <summary>Finishes an upgrade, its time up or rushed for gemCost.</summary>
		private JsonObject CompleteUpgrade(JsonObject account, JsonObject args)
		{
			JsonObject fixture = Fixture(account, args);
			if (fixture == null) { return Error("No such building"); }
			Grant(account, "e_resource_premium", -Num(args, "gemCost"));
			JsonObject upgrade = Obj(fixture, "Upgrade");
			fixture["EntityTemplateId"] = Str(args, "upgradeEntityTemplateId");
			upgrade["UpgradeLevel"] = System.Math.Max(1, Num(upgrade, "UpgradeLevel")) + 1;
			upgrade["UpgradeCompleteTime"] = 0;
			return Ok(new JsonObject());
		}

		/// <summary>Stops an upgrade, refunding what the client's component gives back.</summary>
		private JsonObject CancelUpgrade(JsonObject account, JsonObject args)
		{
			JsonObject fixture = Fixture(account, args);
			if (fixture == null) { return Error("No such building"); }
			Grant(account, "e_resource_coin", Num(args, "coinRefund"));
			Grant(account, "e_resource_upgradematerials", Num(args, "upgradeMaterialsRefund"));
			Obj(fixture, "Upgrade")["UpgradeCompleteTime"] = 0;
			return Ok(new JsonObject());
		}

		/// <summary>Clears debris for its cost; it can grow back (AdminRegrowTransaction).</summary>
		private JsonObject Excavate(JsonObject account, JsonObject args)
		{
			JsonObject fixture = Fixture(account, args);
			if (fixture == null) { return Error("No such debris"); }
			foreach (var cost in args["cost"] as JsonObject ?? new JsonObject()) { Grant(account, cost.Key, -ToNum(cost.Value)); }
			Arr(account, "ClearedDebris").Add(fixture.DeepClone());
			Obj(Map(account), "Fixtures").Remove(Str(args, "entityId"));
			return Ok(new JsonObject());
		}
	}
}
