/*
 * Fills one prize row of a ranked event. It shows the rank range as a header, turns on a "you"
 * banner when the player's rank is inside that range, and gives one slot to each potential reward
 * of a loot table, up to the number of item containers. Hero rewards go into a chiclet under a
 * localized name that can include promote and evolve text. Other rewards get a label and an icon
 * that is loaded through a callback and then fitted into its slot. Setup indexes IconContainers,
 * ItemLabels and ItemChiclets with ItemContainers' indices, so those arrays must be at least as
 * long.
 */
using UnityEngine;
using System.Collections.Generic;


#region Core Game Logic


public class EventPrizeEntry : MonoBehaviour
{
	public UILabel HeaderLabel;
	public GameObject[] ItemContainers;
	public GameObject[] IconContainers;
	public UILabel[] ItemLabels;
	public HeroChiclet[] ItemChiclets;
	public GameObject YouBanner;
	
	/// <summary>
	/// The box that unframed icons are scaled to fit, in widget units.
	/// </summary>
	private float itemWidth = 100f;
	private float itemHeight = 100f;
	
	/// <summary>
	/// The range is inclusive. For example, start 4 and end 10 give the header "4 - 10", and a
	/// player ranked 7 gets the banner. Setup only ever switches the banner on, never off.
	/// </summary>
	public void Setup(string eventEtId, string lootTableEtID, int startIndex, int endIndex)
	{
		// The service rank is one-based, as are startIndex and endIndex.
		int playerRank = ServiceLocator.EventManager.GetPlayerRankInEvent(eventEtId);
		
		if(startIndex == endIndex)
		{
			HeaderLabel.text = startIndex.ToString("N0");
		}
		else 
		{
			HeaderLabel.text = startIndex.ToString("N0") + " - " + endIndex.ToString("N0");
		}
		
		if(playerRank >= startIndex && playerRank <= endIndex)
		{
			YouBanner.SetActive(true);
		}
		
		int count = 0;
		// Every slot is hidden first, so slots beyond the number of rewards stay hidden.
		for(int i = 0; i < ItemContainers.Length; i++)
		{
			ItemContainers[i].SetActive(false);
			IconContainers[i].SetActive(false);
			ItemChiclets[i].gameObject.SetActive(false);
		}
		
		GameObject et = ServiceLocator.EntityTemplates.getEntityTemplateByName(lootTableEtID);
		List<RollReward> rewards = et.GetComponent<RollComponent>().PotentalRewards;
		
		foreach(RollReward reward in rewards)
		{
			GameObject rewardEt = null;
			string rewardEtId = string.Empty;
			
			// A non-empty Table takes precedence over Key for both the template lookup and the
			// localization id.
			if(!string.IsNullOrEmpty(reward.Table))
			{
				rewardEt = ServiceLocator.EntityTemplates.getEntityTemplateByName(reward.Table);
				rewardEtId = reward.Table;
			}
			else
			{
				rewardEt = ServiceLocator.EntityTemplates.getEntityTemplateByName(reward.Key);
				rewardEtId = reward.Key;
			}
			
			ItemContainers[count].SetActive(true);
			
			// A reward whose template has a StatisticsComponent is shown as a hero chiclet, not an
			// icon.
			if (rewardEt.HasComponent<StatisticsComponent>())
			{
				string name = JB.Loc(rewardEtId, "Classes");
				
				// Promote text is applied first and evolve text then wraps that result, so a
				// reward with both gets nested wording.
				if(reward.Promote > 1)
				{
					name = JB.LocWithParams("hero_promote_reward_display", Hash.Create("hero", name, "promote", JB.Loc("promote_level_" + reward.Promote)));
				}
				
				if(reward.Evolve > 1)
				{
					name = JB.LocWithParams("hero_evolve_reward_display", Hash.Create("hero", name, "star", reward.Evolve.ToString()));
				}
				
				ItemLabels[count].text = name;
				ItemChiclets[count].gameObject.SetActive(true);
				ItemChiclets[count].InitWithTemplate(rewardEtId, false, false, true);
				ItemChiclets[count].SetEvolveStars(reward.Evolve);
				ItemChiclets[count].SetBorder(reward.Promote);
			}
			else
			{
				bool isFramed = false;
				
				AssetComponent asset = rewardEt.GetComponent<AssetComponent>();
				string assetName = string.Empty;
				
				// Items use the framed icon and resources use the plain icon. For anything else
				// the label is not set here and keeps whatever text it already had.
				if(JB.HasKey(rewardEtId, "Items"))
				{
					ItemLabels[count].text = JB.Loc(rewardEtId, "Items");
					assetName = asset.FramedIcon;
					isFramed = true;
				}
				else if(JB.HasKey(rewardEtId, "Resources"))
				{
					ItemLabels[count].text = JB.Loc(rewardEtId, "Resources");
					assetName = asset.Icon;
				}
				else
				{
					assetName = asset.Icon;
				}
				
				// A quantity suffix is added unless the reward is a single LootTableGrant.
				// Quantity 3 appends " <3", and quantity 1 of another type appends " <1".
				if(reward.Quantity > 1 || reward.Type != "LootTableGrant")
				{
					ItemLabels[count].text += " <" + reward.Quantity.ToString("N0");
				}

				// The callback captures this copy because count is incremented after the loop
				// body, so capturing count itself would point at a later slot.
				int scopeHack = count;
				
				IconContainers[scopeHack].SetActive(true);
				ServiceLocator.ResourceCache.Create(assetName, IconContainers[scopeHack], go =>
				{
					IconContainers[scopeHack].AddChild(go);
					
					go.GetComponent<UIWidget>().depth = 5;
					go.transform.localPosition = Vector3.zero;
					
					if(isFramed)
					{
						IconContainers[scopeHack].GetComponent<UISprite>().enabled = false;
						go.transform.localScale = Vector3.one;
					}
					else
					{
						// The smaller of the width and height ratios keeps the aspect ratio. A
						// 200x50 widget gives ratios 0.5 and 2, so it is scaled by 0.5 to 100x25.
						float wRatio = itemWidth / go.GetComponent<UIWidget>().width;
						
						if((itemHeight / go.GetComponent<UIWidget>().height) < wRatio)
						{
							wRatio = (itemHeight / go.GetComponent<UIWidget>().height);
						}
						
						go.transform.localScale = new Vector3(wRatio, wRatio, 1f);
					}
				});
			}
			
			count++;
			
			// Once every container is filled, the remaining rewards are dropped.
			if(count >= ItemContainers.Length)
			{
				break;
			}
		}
	}
}
#endregion
