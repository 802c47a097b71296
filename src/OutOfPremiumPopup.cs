/*
 * Shown when the player lacks premium currency. Setup records the source and source id used for
 * shop analytics. Confirm ignores any stored callback and opens the shop instead. It reuses an
 * open ShopPopup through OnOutOfResource, or opens a new one on the "Gems" section with the
 * recorded source.
 */
using UnityEngine;

public class OutOfPremiumPopup : OneButtonPopup
{
    protected string source = string.Empty;
    protected string sourceId = string.Empty;
    protected MonoBehaviour Caller;

    public void Setup(string headerText, string bodyText, string buttonText, string source, string sourceId, MonoBehaviour target, string callback)
    {
        this.source = source;
        this.sourceId = sourceId;
        // Passing false means the base Setup sends the ready notification itself.
        Setup(headerText, bodyText, buttonText, target, callback, false);
        Caller = target;
    }

    public override void Confirm()
    {
        RefocusOnBuilding = false;

        OpenIapShop();
        Close();
    }

    public void OpenIapShop()
    {

        PopupBehavior shopPop = ServiceLocator.UIManager.GetPopup<ShopPopup>();
        
        if (shopPop != null)
        {
            ((ShopPopup)shopPop).OnOutOfResource();
        }
        else
        {
            ShopPopup s = ServiceLocator.UIManager.OpenPopupImmediate<ShopPopup>("ShopPopup");
            s.Setup(ServiceLocator.UIManager.TownHUD, string.Empty, "Gems", source, sourceId);
        }
    }
}
