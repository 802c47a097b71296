using System.Collections.Generic;

/// <summary>
/// What a purchase granted: heroes and items.
/// </summary>
public interface IPurchaseHeroesResult
{
	Dictionary<string, EntityPersistentData> Heroes { get; set; }
	Dictionary<string, int> Items { get; set; }
	List<Dictionary<string, int>> ItemsRaw { get; set; }
}
