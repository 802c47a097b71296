/// <summary>
/// A shop screen that its item entries report to.
/// </summary>
public interface IShopPopup
{
	void OnOutOfResource();
	void RedrawCurrentTab();
}
