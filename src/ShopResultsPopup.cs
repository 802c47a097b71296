using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Shows what a purchase or an opened chest gave, one "amount name" a line. The caller is told by
/// name when the results are ready, and calls CompleteInit (which opens the popup) once its own opening animation ended.
/// </summary>
public class ShopResultsPopup : PopupBehavior
{
	public UILabel ResultsLabel;

	public void Setup(object source, Dictionary<string, object> parameters, string readyCallback, MonoBehaviour target)
	{
		StringBuilder sb = new StringBuilder();
		Dictionary<string, int> items = parameters.ContainsKey("PurchasedItems") ? parameters["PurchasedItems"] as Dictionary<string, int> : null;
		if (items != null)
		{
			foreach (KeyValuePair<string, int> item in items)
			{
				sb.Append(item.Value.ToString("N0")).Append(' ').Append(JB.Loc(item.Key, "Resources")).Append('\n');
			}
		}
		Dictionary<string, EntityPersistentData> heroes = parameters.ContainsKey("GrantedHeroes") ? parameters["GrantedHeroes"] as Dictionary<string, EntityPersistentData> : null;
		if (heroes != null)
		{
			foreach (EntityPersistentData hero in heroes.Values)
			{
				sb.Append(JB.Loc(hero.EntityTemplateId, "Classes")).Append('\n');
			}
		}
		this.ResultsLabel.text = sb.ToString();
		// Nothing to load here: the results are ready at once.
		if (target != null && readyCallback != null)
		{
			target.SendMessage(readyCallback);
		}
	}

	public void CompleteInit()
	{
		ServiceLocator.UIManager.OnPopupReady(this);
	}
}
