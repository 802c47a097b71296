/*
 * Builds the event prize popup. For each reward tier of the event template it loads a PrizeItem
 * prefab, fills it through EventPrizeEntry.Setup with the tier's loot table and rank range, and
 * adds it to the grid. It then lays out the grid and tells the UI manager the popup is ready.
 */
using UnityEngine;


#region Core Game Logic


public class EventPrizePopup : PopupBehavior
{
	public UIGrid PrizeGrid;
	
	public void Init(string eventEntityTemplateId)
	{
		GameObject eventTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(eventEntityTemplateId);
		EventComponent eventComponent = eventTemplate.GetComponent<EventComponent>();
		
		foreach(EventReward reward in eventComponent.Rewards)
		{
			GameObject eventPrize = ServiceLocator.ResourceCache.FetchPrefabFromDisk("PrizeItem");
						
			EventPrizeEntry prizeEntry = eventPrize.GetComponent<EventPrizeEntry>();
			
			prizeEntry.Setup(eventEntityTemplateId, reward.LootTable, reward.Start, reward.End);
			
			eventPrize.name = reward.Start.ToString();
			
			PrizeGrid.gameObject.AddChild(eventPrize);
			eventPrize.transform.localScale = Vector3.one;
		}
		
		// Repositioning runs after all rows are added, so the layout includes every tier.
		PrizeGrid.Reposition();
		
		ServiceLocator.UIManager.OnPopupReady(this);
	}	
}
#endregion
