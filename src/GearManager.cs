/*
 * Crafts and equips gear by checking and then processing requirement groups on the item template.
 * Each successful action updates local player state first, reports the change through
 * EventManager.Track, and then queues a server transaction, so the client shows the result before
 * the server has answered.
 */
using System.Collections.Generic;
using UnityEngine;

public class GearManager
{
	public GearManager()
	{
	}

	public bool CanCraftGear(string proposedEtID)
	{
		GameObject entity = ServiceLocator.EntityTemplates.getEntityTemplateByName(proposedEtID);
		ItemComponent item = entity.GetComponent<ItemComponent>();
		// Only the Recipe requirement group decides whether the item can be crafted.
		if(item.Requirements.Check("Recipe").Success == false)
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	public bool CraftGear(string proposedEtID)
	{
		GameObject entity = ServiceLocator.EntityTemplates.getEntityTemplateByName(proposedEtID);
		ItemComponent item = entity.GetComponent<ItemComponent>();
		if(item.Requirements.Check("Recipe").Success == false)
		{
			GameLog.warn("Tried to craft and failed");
			return false;
		}
		else
		{
			// Requirements are processed only after the check passes; the crafted item is then
			// granted as one unit.
			item.Requirements.Process("Recipe");
			GameState.Player.GrantResource(proposedEtID, 1);
			ServiceLocator.EventManager.Track(proposedEtID, 1, "CraftGear");

			CraftResourceTransaction xact = new CraftResourceTransaction(proposedEtID);
			xact.queue();
			
			return true;
		}
	}

	public void EquipGear(string heroId, string gearId, int slot)
	{
		GameObject entity = ServiceLocator.EntityTemplates.getEntityTemplateByName(gearId);
		ItemComponent item = entity.GetComponent<ItemComponent>();
		
		Dictionary<string, object> requirementData = new Dictionary<string, object>();
		// The Equip check receives the target hero under the HeroID key.
		requirementData["HeroID"] = heroId;
		if(item.Requirements.Check("Equip", null, requirementData).Success == false)
		{
			GameLog.warn("Tried to equip gear and failed");
			return;
		}
		else
		{
			// Power is sampled before and after equipping and only a gain is tracked, e.g. 120
			// rising to 135 tracks 15 as e_resource_power.
			int preEquippedPower = GameState.Player.GetDefensivePower();
			item.Requirements.Process("Equip");

			GameState.Player.Heroes[heroId].Stats.CurrentEquipment[slot] = gearId;
			GameState.Player.GrantResource(gearId, -1);
			ServiceLocator.EventManager.Track(gearId, -1, "EquipGear");
			int completelyEquippedPower = GameState.Player.GetDefensivePower();

			if((completelyEquippedPower - preEquippedPower) > 0)
			{
				ServiceLocator.EventManager.Track("e_resource_power", (completelyEquippedPower - preEquippedPower), "EquipGear");
			}

			// The counter only moves from 0 to 1, marking that gear has been equipped at least
			// once.
			if(GameState.Player.GetCounterValue("equipped_gear") == 0)
			{
				GameState.Player.SetCounterValue("equipped_gear", 1);
			}

			ServiceLocator.AchievementManager.UpdateAchievementProgress(AchievementManager.EQUIP_GEAR, 1, 0);

			GearEquipTransaction xact = new GearEquipTransaction(gearId, heroId, slot);
			xact.queue();
			
		}
	}
}
