/// <summary>
/// A shop screen that its item entries report to, and the stats source it was opened with.
/// </summary>
public interface IShopPopup
{
	string source { get { return null; } }
	string sourceId { get { return null; } }
	void OnOutOfResource();
	void RedrawCurrentTab();
}
