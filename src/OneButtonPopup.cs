/*
 * Serves as a general confirmation popup whose prefab carries several button layouts. Each Setup
 * variant fills the header and body, activates one layout and stores the action to run. Setup and
 * SetupSell build an EventDelegate from a target and a method name, SetupBuy takes a ready-made
 * delegate, and Setup2Buttons stores separate left and right delegates. Confirm runs eDel and each
 * side button runs its own delegate, then each closes the popup; Cancel only closes. Every Setup
 * variant ends by telling the UI manager the popup is ready, except Setup when skipOnPopupReady is
 * true.
 */
using UnityEngine;

public class OneButtonPopup : PopupBehavior
{
    public UILabel Header;
    public UILabel Body;
    public UILabel BuyLabel;
    public GameObject IconRoot;

    public UILabel SubHeader1;
    public UILabel SubHeader2;

    public GameObject IconRootDouble1;
    public GameObject IconRootDouble2;

    public UILabel SellRewardQuantityLabel1;
    public UILabel SellRewardQuantityLabel2;

    public GameObject SellButtonRoot;
    public UILabel SellButtonLeftLabel;
    public UILabel SellButtonRightLabel;
    public UILabel SellRewardQuantityLabel;

    public GameObject GreenButton;
    public GameObject BuyButton;
    public GameObject OrangeButton;
    public GameObject CloseButton;

    public GameObject InnerClickInter;

    //for 2 button popup
    public GameObject LeftButton;
    public GameObject RightButton;
    public UILabel LeftText;
    public UILabel RightText;

    /// <summary>
    /// The action Confirm runs. Setup, SetupBuy and SetupSell assign it. It stays null when no
    /// target or callback is given, in which case Confirm only closes.
    /// </summary>
    protected EventDelegate eDel;
    /// <summary>
    /// Set only by Setup2Buttons and run by the matching side-button handler.
    /// </summary>
    protected EventDelegate leftDel;
    protected EventDelegate rightDel;

    /// <summary>
    /// The callback is a method name on target and is invoked by name when Confirm runs.
    /// </summary>
    public void Setup(string headerText, string bodyText, string buttonText, MonoBehaviour target, string callback, bool skipOnPopupReady = false)
    {
        Header.text = headerText;
        Body.text = bodyText;
        Body.gameObject.SetActive(true);

        if (GreenButton != null)
        {
            GreenButton.SetActive(true);
        }

        // A null buttonText leaves the label's existing text in place.
        if (BuyLabel != null && buttonText != null)
        {
            BuyLabel.text = buttonText;
        }

        if (target != null && callback != null)
        {
            eDel = new EventDelegate();
            eDel.target = target;
            eDel.methodName = callback;
        }

        // When true, no ready notification is sent from here.
        if (!skipOnPopupReady)
        {
            ServiceLocator.UIManager.OnPopupReady(this);
        }
    }

    /// <summary>
    /// redButtonText goes on the left button and greenButtonText on the right. Each delegate is
    /// created only when both target and its own callback are non-null, so a button without one
    /// just closes the popup.
    /// </summary>
    public void Setup2Buttons(string headerText, string bodyText, string redButtonText, string greenButtonText, MonoBehaviour target, string leftButtonCallback, string rightButtonCallback)
    {
        Header.text = headerText;
        Body.text = bodyText;
        Body.gameObject.SetActive(true);

        LeftButton.SetActive(true);
        RightButton.SetActive(true);

        LeftText.text = redButtonText;
        RightText.text = greenButtonText;

        if (target != null && leftButtonCallback != null)
        {
            leftDel = new EventDelegate();
            leftDel.target = target;
            leftDel.methodName = leftButtonCallback;
        }

        if (target != null && rightButtonCallback != null)
        {
            rightDel = new EventDelegate();
            rightDel.target = target;
            rightDel.methodName = rightButtonCallback;
        }

        ServiceLocator.UIManager.OnPopupReady(this);
    }


    /// <summary>
    /// Hooks callback up to left button and closes popup when triggered
    /// </summary>
    public void OnLeftButtonClick()
    {
        if(leftDel != null)
        {
            // Cleared only when a callback is about to run, so a side button with no action closes
            // with the flag unchanged, unlike Confirm.
            RefocusOnBuilding = false;
            leftDel.Execute();
        }
        Close();
    }

    /// <summary>
    /// Hooks callback up to right button and closes popup when triggered
    /// </summary>
    public void OnRightButtonClick()
    {
        if(rightDel != null)
        {
            RefocusOnBuilding = false;
            rightDel.Execute();
        }
        Close();
    }

    /// <summary>
    /// Shows the close and buy buttons and hides InnerClickInter. A null successCallback keeps any
    /// eDel stored by an earlier Setup call.
    /// </summary>
    public void SetupBuy(string headerText, string bodyText, string buttonText, EventDelegate successCallback)
    {
        Header.text = headerText;
        Body.text = bodyText;
        Body.gameObject.SetActive(true);

        CloseButton.SetActive(true);

        if (InnerClickInter != null)
        {
            InnerClickInter.SetActive(false);
        }

        if (BuyButton != null)
        {
            BuyButton.SetActive(true);
        }

        if (BuyLabel != null)
        {
            BuyLabel.text = buttonText;
        }

        if (successCallback != null)
        {
            eDel = successCallback;
        }

        ServiceLocator.UIManager.OnPopupReady(this);
    }

    public void SetupSell(string headerText, string body1, string body2, double sellAmount, string buttonText, string iconName, string sellText, MonoBehaviour target, string callback)
    {
        Header.text = headerText;

        // iconName may name an entity template. If that template has an AssetComponent, its
        // FramedIcon is loaded instead; otherwise iconName is used as the resource name directly.
        GameObject iconTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(iconName, true);
        if (iconTemplate != null)
        {
            var asset = iconTemplate.GetComponent<AssetComponent>();
            if (asset != null)
            {
                iconName = asset.FramedIcon;
            }
        }

        //Body1 and Body2 are deprecated variables - Split this out into 2 separate icons if ever needed
        SubHeader1.text = body1;
        SubHeader1.gameObject.SetActive(true);

        SellButtonRoot.SetActive(true);
        if (!string.IsNullOrEmpty(buttonText))
        {
            SellButtonLeftLabel.text = buttonText;
        }
        if (!string.IsNullOrEmpty(sellText))
        {
            SellButtonRightLabel.text = sellText;
        }
        // "N0" formats with group separators and no decimals, e.g. 12345.6 becomes "12,346" under
        // an English culture.
        SellRewardQuantityLabel.text = sellAmount.ToString("N0");
        SellRewardQuantityLabel.gameObject.SetActive(true);

        if (target != null && callback != null)
        {
            eDel = new EventDelegate();
            eDel.target = target;
            eDel.methodName = callback;
        }

        // The icon loads through a callback. If the load returns null, IconRoot is left untouched.
        if (iconName != string.Empty && iconName != null)
        {
            ServiceLocator.ResourceCache.Create(iconName, IconRoot, (go) =>
            {
                if (go != null)
                {
                    IconRoot.AddChild(go);
                    IconRoot.SetActive(true);
                    // Places the icon 30 units below the root. Its depth is set one above the
                    // quantity label's depth so the icon draws over it.
                    go.transform.localPosition = new Vector3(0, -30, 0);
                    go.transform.localScale = Vector3.one;
                    go.transform.localScale = Vector3.one;
                    go.GetComponent<UIWidget>().depth = SellRewardQuantityLabel.GetComponent<UIWidget>().depth + 1;
                }
            });
        }

        ServiceLocator.UIManager.OnPopupReady(this);
    }

    /// <summary>
    /// Works like the single-icon SetupSell, but resolves, labels and loads two rewards into
    /// separate icon roots and quantity labels.
    /// </summary>
    public void SetupSell(string headerText, string body1, string body2, double sellAmount1, string iconName1, double sellAmount2, string iconName2, string buttonText, string sellText, MonoBehaviour target, string callback)
    {
        Header.text = headerText;

        GameObject iconTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(iconName1, true);
        if (iconTemplate != null)
        {
            var asset = iconTemplate.GetComponent<AssetComponent>();
            if (asset != null)
            {
                iconName1 = asset.FramedIcon;
            }
        }

        GameObject iconTemplate2 = ServiceLocator.EntityTemplates.getEntityTemplateByName(iconName2, true);
        if (iconTemplate2 != null)
        {
            var asset = iconTemplate2.GetComponent<AssetComponent>();
            if (asset != null)
            {
                iconName2 = asset.FramedIcon;
            }
        }
        //Body1 and Body2 are deprecated variables - Split this out into 2 separate icons if ever needed

        if (!string.IsNullOrEmpty(buttonText))
        {
            // Empty or null texts keep the labels the prefab already has.
            SellButtonLeftLabel.text = buttonText;
        }
        if (!string.IsNullOrEmpty(sellText))
        {
            SellButtonRightLabel.text = sellText;
        }

        SubHeader1.text = body1;
        SubHeader1.gameObject.SetActive(true);

        SellButtonRoot.SetActive(true);
        SellRewardQuantityLabel1.text = sellAmount1.ToString("N0");
        SellRewardQuantityLabel1.gameObject.SetActive(true);
        SellRewardQuantityLabel2.text = sellAmount2.ToString("N0");
        SellRewardQuantityLabel2.gameObject.SetActive(true);

        if (target != null && callback != null)
        {
            eDel = new EventDelegate();
            eDel.target = target;
            eDel.methodName = callback;
        }

        // The two icons load independently, so if one is missing or fails, the other still shows.
        if (iconName1 != string.Empty && iconName1 != null)
        {
            ServiceLocator.ResourceCache.Create(iconName1, IconRootDouble1, (go) =>
            {
                if (go != null)
                {
                    IconRootDouble1.AddChild(go);
                    IconRootDouble1.SetActive(true);
                    go.transform.localPosition = new Vector3(0, -30, 0);
                    go.transform.localScale = Vector3.one;
                    go.transform.localScale = Vector3.one;
                    go.GetComponent<UIWidget>().depth = SellRewardQuantityLabel1.GetComponent<UIWidget>().depth + 1;

                }
            });
        }

        if (iconName2 != string.Empty && iconName2 != null)
        {
            ServiceLocator.ResourceCache.Create(iconName2, IconRootDouble2, (go) =>
            {
                if (go != null)
                {
                    IconRootDouble2.AddChild(go);
                    IconRootDouble2.SetActive(true);
                    go.transform.localPosition = new Vector3(0, -30, 0);
                    go.transform.localScale = Vector3.one;
                    go.transform.localScale = Vector3.one;
                    go.GetComponent<UIWidget>().depth = SellRewardQuantityLabel2.GetComponent<UIWidget>().depth + 1;
                }
            });
        }

        ServiceLocator.UIManager.OnPopupReady(this);
    }

    /// <summary>
    /// Clears RefocusOnBuilding even when eDel is null, unlike the side-button handlers. It is
    /// virtual so subclasses can replace the confirm action.
    /// </summary>
    public virtual void Confirm()
    {
        RefocusOnBuilding = false;

        if (eDel != null)
        {
            eDel.Execute();
        }

        Close();
    }

    public virtual void Cancel()
    {
        Close();
    }

    public override void Close()
    {
        base.Close();
    }

    /// <summary>
    /// Escape is honoured only when a CloseButton reference is assigned. The check is on the
    /// reference, not on whether the button is active.
    /// </summary>
    public override void HandleEscapeIntent()
    {
        if(CloseButton != null)
        {
            base.HandleEscapeIntent();
        }
    }
}
