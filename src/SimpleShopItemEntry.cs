/*
 * Drives one shop shelf entry. Init finds the item's ShopComponent and chooses the locked or
 * default look. The buy click goes to OnStartPurchase, which checks three things in order: the
 * locked state, the "Purchase" requirements, and the confirm threshold. If all pass,
 * OnPurchaseConfirmed hands the item to ShopManager.PurchaseItem. The answer comes back through
 * OnPurchaseResults, which reports it, opens a results popup for items that name one, and
 * refreshes the shop and the town HUD. Subclasses override the virtual steps.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A shop item bought with the cost of its ShopComponent's "Purchase" requirements: buy button,
/// price, a locked state while its "Locked" requirements fail, a confirm popup above the tuned
/// amount, the out-of-resource popup when the player is short, and the purchase through the shop
/// manager.
/// </summary>
public class SimpleShopItemEntry : MonoBehaviour, IShopItemEntry
{
	/// <summary>
	/// SetVisualState treats any value other than the locked string as the default state.
	/// </summary>
	public const string SHOP_ITEM_DEFAULT_STATE = "SHOP_ITEM_DEFAULT_STATE";
	public const string SHOP_ITEM_LOCKED_STATE = "SHOP_ITEM_LOCKED_STATE";

	public UILabel ItemName;
	public UILabel ItemDescription;
	public UILabel ItemPrice;
	public UILabel ErrorTimerTxt;
	public UIButton BuyButton;
	public UISprite BuyButtonIcon;
	public UIParticleSystem ParticleFx;

	public string UIState;
	protected string entityId;
	protected ShopComponent sc;
	protected ShopPopup shop;
	/// <summary>
	/// Cleared when each purchase starts and set when the answer arrives, so it stays null while a
	/// request is pending.
	/// </summary>
	protected IPurchaseResult result;

	protected virtual int openItemAnimKey
	{
		get { return 0; }
	}

	public void Init(string entityId, IShopPopup caller)
	{
		this.entityId = entityId;
		// Null when the caller is some other IShopPopup; OnPurchaseResults then skips the shop
		// refresh.
		this.shop = caller as ShopPopup;
		this.sc = ServiceLocator.EntityTemplates.getEntityTemplateByName(entityId).GetComponent<ShopComponent>();
		this.InitUI();
	}

	protected virtual void InitUI()
	{
		this.ItemName.text = JB.Loc(this.entityId + "_title");
		this.ItemDescription.text = JB.Loc(this.entityId + "_desc");
		// An item with no "Locked" requirements is never locked here.
		bool locked = this.sc.ShopRequirements.HasRequirements("Locked") && !this.sc.ShopRequirements.Check("Locked").Success;
		this.UIState = locked ? SHOP_ITEM_LOCKED_STATE : SHOP_ITEM_DEFAULT_STATE;
		this.SetVisualState(this.UIState);
	}

	public void SetVisualState(string uIState)
	{
		if (uIState == SHOP_ITEM_LOCKED_STATE)
		{
			this.SetLockedState();
		}
		else
		{
			this.SetDefaultState();
		}
	}

	protected virtual void SetDefaultState()
	{
		// Sums every "Purchase" cost regardless of resource, so 100 gold plus 5 gems shows as 105.
		int price = 0;
		foreach (int amount in this.sc.ShopRequirements.GetConsumeAmounts("Purchase").Values)
		{
			price += amount;
		}
		this.ItemPrice.text = price.ToString("N0");
		// Re-enables every UIButton below, inactive ones too. A subclass that turns the buy button
		// off must do so after calling base, as the cooldown entry does.
		this.UnLockItemsAndChildren(this.gameObject);
	}

	protected virtual void SetLockedState()
	{
		this.BuyButton.isEnabled = false;
		this.ItemPrice.text = this.sc.ShopRequirements.GetLocalizedMessage("Locked");
	}

	public void UnLockItemsAndChildren(GameObject root)
	{
		foreach (UIButton button in root.GetComponentsInChildren<UIButton>(true))
		{
			button.isEnabled = true;
		}
	}

	// The buy button's click.
	public void OnBuyClicked()
	{
		this.OnStartPurchase();
	}

	public virtual void OnStartPurchase(bool skipConfirm = false)
	{
		this.result = null;
		if (this.UIState == SHOP_ITEM_LOCKED_STATE)
		{
			ServiceLocator.UIManager.ShowFlyupText(this.sc.ShopRequirements.GetLocalizedMessage("Locked"), FlyupTextBehavior.ERROR, "FlyupText");
		}
		else if (!this.sc.ShopRequirements.Check("Purchase").Success)
		{
			this.ShowOutOfResourcePopup();
		}
		else if (!skipConfirm && this.IsConfirmRequired())
		{
			this.ShowConfirmPopup();
		}
		else
		{
			this.OnPurchaseConfirmed();
		}
	}

	protected virtual bool IsConfirmRequired()
	{
		int premium;
		// A missing gem cost leaves premium at 0. With ShopConfirmAmount at 50, a 50-gem item buys
		// at once and a 51-gem item asks first.
		this.sc.ShopRequirements.GetConsumeAmounts("Purchase").TryGetValue("e_resource_premium", out premium);
		return premium > MasterTuningComponent.Instance.ShopConfirmAmount;
	}

	public virtual void ShowConfirmPopup()
	{
		// The popup calls back by method name, so renaming OnPurchaseConfirmed silently breaks the
		// confirm.
		EventDelegate confirm = new EventDelegate { target = this, methodName = "OnPurchaseConfirmed" };
		OneButtonPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<OneButtonPopup>("DefaultPopup", true, false);
		popup.SetupBuy(JB.Loc(this.entityId + "_confirm_title"), JB.LocWithParams("shop_confirm_body", Hash.Create("item", JB.Loc(this.entityId + "_title"))), this.ItemPrice.text, confirm);
	}

	public virtual void ShowOutOfResourcePopup()
	{
		// Passes the missing amounts per resource, together with this entry and the method name to
		// resume with.
		Dictionary<string, int> shortage = this.sc.ShopRequirements.GetConsumeDeltas("Purchase", null);
		ServiceLocator.UIManager.ShowOutOfResource(shortage, "shop", this.entityId, this, "OnPurchaseConfirmed");
	}

	public virtual void OnPurchaseConfirmed()
	{
		ServiceLocator.Stats.Count("ui", "shop_start", this.entityId);
		ServiceLocator.ShopManager.PurchaseItem(this.entityId, this.OnPurchaseResults);
		// PurchaseItem answers a short player before it returns, so in that case the animation
		// plays after the failure message.
		this.PlayOpenAnimation();
	}

	public virtual void PlayOpenAnimation()
	{
		if (this.ParticleFx != null)
		{
			this.ParticleFx.Play();
		}
	}

	public virtual void OnPurchaseResults(IPurchaseResult result)
	{
		this.result = result;
		if (result.Successful)
		{
			ServiceLocator.Stats.Count("ui", "shop_complete", this.entityId);
			ServiceLocator.UIManager.ShowFlyupText(JB.LocWithParams("shop_after_purchase", Hash.Create("item", JB.Loc(this.entityId + "_title"))), FlyupTextBehavior.DEFAULT, "FlyupText");
			// An item that names a results popup (a crate) shows what the server rolled for it.
			ShopItemConfigurationComponent config = ServiceLocator.EntityTemplates.getEntityTemplateByName(this.entityId).GetComponent<ShopItemConfigurationComponent>();
			if (config != null && !string.IsNullOrEmpty(config.resultsPopupPrefabName))
			{
				ShopResultsPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<ShopResultsPopup>(config.resultsPopupPrefabName, true, false);
				// The cast relies on ShopManager answering with ShopPurchaseResults. No ready
				// callback is given, and CompleteInit follows at once because there is no opening
				// animation to wait for.
				popup.Setup(this, new Dictionary<string, object> { { "PurchasedItems", ((ShopPurchaseResults)result).Items } }, null, null);
				popup.CompleteInit();
			}
		}
		else
		{
			ServiceLocator.UIManager.ShowFlyupText(JB.Loc("shop_purchase_failed"), FlyupTextBehavior.ERROR, "FlyupText");
		}
		if (this.shop != null)
		{
			this.shop.SyncResources();
			// The shelf is built anew, so what sits beside the item (a refill) is priced from what is left.
			this.shop.RedrawCurrentTab();
		}
		// Synced after failures too, since PurchaseItem takes the cost locally before the server
		// answers.
		if (ServiceLocator.UIManager.TownHUD != null)
		{
			ServiceLocator.UIManager.TownHUD.SyncHUD(false);
		}
	}
}
