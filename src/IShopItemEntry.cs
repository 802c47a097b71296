/// <summary>
/// One item on a shop shelf, set up for its entity template.
/// </summary>
public interface IShopItemEntry
{
	void Init(string entityId, IShopPopup caller);
}
