using System.Collections.Generic;

/// <summary>
/// A barracks: the units it can make and how many slots it stores.
/// </summary>
public class PvpCraftingComponent : BaseComponent
{
	public List<string> Shop;
	public int StorageSlots;
}
