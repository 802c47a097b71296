/// <summary>
/// String constants for entity tags, grouped into world, consumable, capture, currency pack,
/// artifact, event, gear and relic categories. Tag checks elsewhere compare against these strings,
/// and Wallet.GetCardPacks matches the currencypack literal directly, so changing a value changes
/// what matches.
/// </summary>
public class Tags 
{
	
	// world-related
	public const string MAP = "map";
	public const string MISSION = "mission";
	public const string ACHIEVMENT = "achievement";

	// consumables
	public const string HEAL_CONSUMABLE="heal";
	public const string REVIVE_CONSUMABLE="revive";
	public const string ENERGY_CONSUMABLE = "energy";
	public const string XP_CONSUMABLE = "xpconsumable";
	public const string OTHER_CONSUMABLE = "other";
	public const string CONSUMABLE = "consumable";

	// captures
	public const string CAPTURE = "capture";
	
	// currency packs
	public const string PACK_CURRENCY = "currencypack";

	// artifacts
	public const string ARTIFACTS = "artifact";

	// events
	public const string EVENTS = "worldEvents";

	// gear
	public const string GEAR = "gear";
	public const string GEAR_RING = "ring";
	public const string GEAR_NECK = "neck";
	public const string GEAR_CHARM = "charm";

	// relics
	public const string RELIC = "relic";
	
	public Tags ()
	{

	}
}
