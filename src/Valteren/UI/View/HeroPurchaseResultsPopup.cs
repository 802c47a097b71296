/*
 * Popup for a hero purchase result; Setup stores the hero and reports readiness, ignoring parent
 * and shopParams.
 */
using System.Collections.Generic;

namespace Valteren.UI.View
{
	public class HeroPurchaseResultsPopup : PopupBehavior
	{
		public UILabel TitleText;
		public UILabel DetailsText;
		protected EntityPersistentData Hero;

		public virtual void Setup(IShopItemEntry parent, EntityPersistentData hero, Dictionary<string, object> shopParams = null)
		{
			this.Hero = hero;
			ServiceLocator.UIManager.OnPopupReady(this);
		}
	}
}
