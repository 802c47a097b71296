/*
 * Row for a limited-time offer. Init reads the LimitedTimeOfferComponent of the given template,
 * fills the title and prices, starts a once-per-second ticker and adds one line item per bundled
 * item. The ticker refreshes the time-left label and removes the row once the offer can no longer
 * be bought. A completed purchase grants premium currency and builders directly, shows a flyup for
 * every bundled item and asks the parent shop to redraw.
 */
using System;
using UnityEngine;

namespace Valteren.UI.View
{
	public class LtoShopItemEntry : MonoBehaviour, IShopItemEntry
	{
		public UILabel TitleLabel;
		public UILabel TimeLeftLabel;
		public UILabel PriceLabel;
		public UILabel UsuallyPriceLabel;

		public GameObject UsuallyPriceContainerGO;
		protected LimitedTimeOfferComponent Offer;
		public UIGrid ScrollPanel;
		public GameObject ScrollRoot;
		protected IShopPopup Parent;

		public void Init(string entityId, IShopPopup caller)
		{
			this.Offer = ServiceLocator.EntityTemplates.getEntityTemplateByName(entityId).GetComponent<LimitedTimeOfferComponent>();
			Parent = caller;
			TitleLabel.text = this.Offer.LtoTitle;
			this.PriceLabel.text = this.Offer.IAP.FormattedPrice;
			InAppPurchaseComponent usualIAP = Offer.UsualIAP;

			// With a usual price, the current price moves to x 53 so it sits beside it. Without
			// one, the usual-price container is hidden and the price sits at x 5.
			if (usualIAP != null)
			{
				this.UsuallyPriceLabel.text = usualIAP.FormattedPrice;
				PriceLabel.transform.setLocalX(53);
			}
			else
			{
				UsuallyPriceContainerGO.SetActive(false);
				PriceLabel.transform.setLocalX(5);
			}

			UpdateTicker();

			foreach (LimitedTimeOfferComponent.LTOBundledItem current in this.Offer.Contents)
			{
				GameObject gameObject = ServiceLocator.ResourceCache.FetchPrefabFromDisk("LTOShopLineItem");
				gameObject.GetComponent<LTOShopDetailsItem>().Setup(current);
				this.ScrollPanel.AddChild(gameObject.transform);
				gameObject.transform.localScale = Vector3.one;
				gameObject.transform.localPosition = Vector3.zero;
			}
		}

		/// <summary>
		/// Used to update the end time and remove in the case of being the limit of purchases
		/// </summary>
		public void UpdateTicker()
		{
			// Unity's overloaded equality reports a destroyed object as null, so once the row is
			// destroyed the rescheduled tick returns here and the loop ends.
			if (this == null)
			{
				return;
			}

			// Update the date ticker
			var timeLeftLabel = this.Offer.TimeLeftLabel;
			// An empty string from the offer hides the label.
			if (timeLeftLabel != string.Empty)
			{
				this.TimeLeftLabel.gameObject.SetActive(true);
				this.TimeLeftLabel.text = JB.LocWithParams("time_left_label", Hash.Create("formattedTime", timeLeftLabel));
			}
			else
			{
				this.TimeLeftLabel.gameObject.SetActive(false);
			}

			// Schedule next tick in 1 second
			ServiceLocator.CoroutineEngine.SetTimeout(1, this.UpdateTicker);

			// Remove this instance from the shop if necessary
			if (!Offer.CanBePurchased)
			{
				// Destroy takes effect at the end of the frame, so the timeout scheduled above
				// still fires once and then stops at the null check.
				Destroy(gameObject);
				this.Parent.RedrawCurrentTab();
			}
		}

		public void OnStartPurchase(bool skipConfirm = false)
		{
			// The offer is bought with source "lto" and its template id as the source id.
			ServiceLocator.LtoManager.BeginPurchaseLTO(this.Offer, "lto", this.Offer.GetEntityTemplateId(), new Callback(this.OnLtoPurchaseCompleted));
		}

		public void OnLtoPurchaseCompleted()
		{
			ServiceLocator.SoundManager.PlayClip("GM_purchase_gems_02");
			float num = 0f;
			foreach (LimitedTimeOfferComponent.LTOBundledItem current in this.Offer.Contents)
			{
				string templateName = current.EntityTemplateId;
				// Quantities are formatted with "N0", so 1500 shows as "1,500" under a culture
				// with comma grouping, and fractions are rounded away.
				double num2 = Convert.ToDouble(current.Quantity);
				string text = JB.LocWithParams("inbox_defer", Hash.Create("item", num2.ToString("N0")));
				// Only premium currency and builders are granted here and shown as "+amount".
				// Every other item only gets the "inbox_defer" flyup text.
				if (templateName == "e_resource_premium")
				{
					GameState.Player.GrantResource(templateName, num2);
					ServiceLocator.UIManager.ShowFlyupTextForResource("+" + num2.ToString("N0"), new Color(1f, 1f, 1f), templateName, num);
				}
				else if (templateName == "e_resource_builders")
				{
					GameState.Player.GrantResource(templateName, num2);
					ServiceLocator.UIManager.ShowFlyupTextForResource("+" + num2.ToString("N0"), new Color(1f, 1f, 1f), templateName, num);
				}
				else if (templateName == "e_resource_coin")
				{
					ServiceLocator.UIManager.ShowFlyupTextForResource(text, new Color(1f, 0.9098039f, 0.1764706f), templateName, num);
				}
				else if (templateName == "e_resource_food")
				{
					ServiceLocator.UIManager.ShowFlyupTextForResource(text, new Color(0.90588236f, 0.69411767f, 0f), templateName, num);
				}
				else if (templateName == "e_resource_upgradematerials")
				{
					ServiceLocator.UIManager.ShowFlyupTextForResource(text, new Color(0.16470589f, 0.8156863f, 1f), templateName, num);
				}
				else
				{
					ServiceLocator.UIManager.ShowFlyupTextForResource(text, new Color(1f, 1f, 1f), templateName, num);
				}
				// The value passed last grows by 0.3 per item, so three items get 0, 0.3 and 0.6.
				num += 0.3f;
			}

			Parent.RedrawCurrentTab();
		}

		public void OnPurchaseResults(IPurchaseResult result)
		{
		}
	}
}
