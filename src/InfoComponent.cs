/// <summary>
/// A building that shows an info popup; Popup names its prefab (BarracksInfoPopup,
/// CauldronInfoPopup, CoinVaultInfoPopup or the plain InfoPopup).
/// </summary>
public class InfoComponent : BaseComponent
{
	public string Popup = "InfoPopup";
}
