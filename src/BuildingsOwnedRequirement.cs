using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BuildingsOwnedRequirement : Requirement
{
	public static double Delta(Requirement req)
	{
		// NOTE placeholder function when no values are known, for instance when checking new rank2 requirement when only rank1 buildings are present
		return 0;
	}

	// given a non-existing building (to build), find an existing fixture that is an upgrade to it. return the ID if so
	public static string UpgradeTarget(Requirement req)
	{
		foreach (string key in GameState.Map.Fixtures.Keys)
		{
			string fixtureEntityTemplateId = GameState.Map.Fixtures[key].EntityTemplateId;
			GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(fixtureEntityTemplateId);
		    JuiceboxGameObjectComponent entityTemplateComponent = entityTemplate.GetComponent<JuiceboxGameObjectComponent>();

			// if existing matches existing or with the example building, skip
			if (entityTemplateComponent.Inherits == req.CounterName || entityTemplateComponent.EntityTemplateId == req.CounterName)
			{
				continue; 
			}

			// look for an upgradable components, that CAN be upgraded to the target building. early exit on inherits mismatch
			GameObject requiredEntityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(req.CounterName);
			// Only fixtures in the same inherits family that can be upgraded at all can lead to
			// the target.
			if (requiredEntityTemplate.GetComponent<JuiceboxGameObjectComponent>().Inherits != entityTemplateComponent.Inherits
				|| !entityTemplate.HasComponent<UpgradeComponent>())
			{
				continue;
			}

			// dig down though upgrade targets
			GameObject iteratingTemplate = null;
			string iteratingUpgradeEntityTemplateId = entityTemplate.GetComponent<UpgradeComponent>().UpgradeEntityTemplateId;
			do
			{
				// NOTE if we found it, we're done early
				if (iteratingUpgradeEntityTemplateId == req.CounterName)
				{
					return key; 
				}

				iteratingTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(iteratingUpgradeEntityTemplateId);
				// An empty upgrade id ends the chain, so the walk stops at the last template.
				if (iteratingTemplate.HasComponent<UpgradeComponent>() && iteratingTemplate.GetComponent<UpgradeComponent>().UpgradeEntityTemplateId != string.Empty)
				{
					iteratingUpgradeEntityTemplateId = iteratingTemplate.GetComponent<UpgradeComponent>().UpgradeEntityTemplateId;
				}
				else
				{
					break;
				}
			} while (iteratingTemplate.HasComponent<UpgradeComponent>());
				
		}
		return string.Empty;
	}

	public static bool Check(Requirement req)
	{
		bool retVal = false;
		double playerCount = 0;

		double deltaVal = 0;

		// support stringValue referring to partyService values
		if (req.StringValue != null && req.StringValue != string.Empty)
		{
		    deltaVal = GameState.Player.GetCounterValue(req.StringValue);	
		}
		else
		{
			deltaVal = req.Value;
		}

		foreach (string key in GameState.Map.Fixtures.Keys)
		{
			string fixtureEntityTemplateId = GameState.Map.Fixtures[key].EntityTemplateId;
			GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(fixtureEntityTemplateId);
		    JuiceboxGameObjectComponent entityTemplateComponent = entityTemplate.GetComponent<JuiceboxGameObjectComponent>();

		    // if existing or inherits matches target, that works most of the time
		    if (entityTemplateComponent.Inherits == req.CounterName || entityTemplateComponent.EntityTemplateId == req.CounterName)
		    {
		        playerCount++;
		        continue;
		    }

			// if not, dig in upgrades
			GameObject requiredEntityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(req.CounterName);
			
			// if the inherits are the same, and the required building is upgradeable, then check the tree
		    if (requiredEntityTemplate.GetComponent<JuiceboxGameObjectComponent>().Inherits == entityTemplateComponent.Inherits)
		    {
		        if (requiredEntityTemplate.HasComponent<UpgradeComponent>())
		        {
				    GameObject iteratingTemplate = null;
				    string iteratingUpgradeEntityTemplateId = requiredEntityTemplate.GetComponent<UpgradeComponent>().UpgradeEntityTemplateId;
				    do
				    {
				        // NOTE if we found it, we're done early
				        if (iteratingUpgradeEntityTemplateId == fixtureEntityTemplateId)
				        {
				            // Stops at the first match so one fixture adds at most one.
				            playerCount++;
					        break;
				        }

					    iteratingTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(iteratingUpgradeEntityTemplateId);
					    if (iteratingTemplate.HasComponent<UpgradeComponent>() && iteratingTemplate.GetComponent<UpgradeComponent>().UpgradeEntityTemplateId != string.Empty)
					    {
						    iteratingUpgradeEntityTemplateId = iteratingTemplate.GetComponent<UpgradeComponent>().UpgradeEntityTemplateId;
					    }
					    else
					    {
						    break;
					    }
				    }
				    while (iteratingTemplate.HasComponent<UpgradeComponent>());
				}
			}
		}

		// NOTE handle all the check types
		switch (req.CheckType)
		{
			case ">": retVal = playerCount > deltaVal; break;
			case "<": retVal = playerCount < deltaVal; break;
			case CHECK_TYPE_EQ: retVal = playerCount == deltaVal; break;
			case CHECK_TYPE_GTE: retVal = playerCount >= deltaVal; break;
			case CHECK_TYPE_LTE: retVal = playerCount <= deltaVal; break;
		}
		return retVal;
	}
	
	public static Dictionary<string, string> GetLocSubs(Requirement req)
	{
		Dictionary<string, string> subs = new Dictionary<string, string>();

		// HACK defer to the GH level
		if (req.StringValue != null && req.StringValue != string.Empty)
		{
		    if (req.LocKey == "General::building_cap")
		    {
		        subs["buildingName"] = JB.Loc(req.CounterName + "_title", "Buildings");
		    }

			string targetBuilding = req.StringValue;
			// Starts at 1 because the next upgrade is at least one level away. A trigger on the
			// current template therefore yields current level plus 1.
			double pendingUpgrades = 1;
			foreach (string key in GameState.Map.Fixtures.Keys)
			{
				string fixtureEntityTemplateId = GameState.Map.Fixtures[key].EntityTemplateId;
				// Only the first guildhall fixture is examined; the break at the end of the loop
				// body ends the search after it.
				if (!fixtureEntityTemplateId.Contains("guildhall"))
				{
					continue;
				}
				GameObject entityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(fixtureEntityTemplateId);
				JuiceboxGameObjectComponent entityTemplateComponent = entityTemplate.GetComponent<JuiceboxGameObjectComponent>();
				
				if(entityTemplate.HasComponent<UpgradeComponent>())
				{
					// Hack to get around GH inheritance
					if (entityTemplate.HasComponent<TriggerComponent>())
					{
						TriggerComponent entityTemplateTriggerComponent = entityTemplate.GetComponent<TriggerComponent>();
				        TriggerData[] triggers = entityTemplateTriggerComponent.GetTriggersByKey("OnUpgradeComplete");
				        if (triggers != null)
				        {
				            for (int i = 0; i < triggers.Length; i++)
				            {
				                TriggerData triggerData = triggers[i];
				                if (triggerData.ActionKey == targetBuilding)
				                {
                                    subs["level"] = (GameState.Player.GetCounterValue("GuildhallLevel") + pendingUpgrades).ToString();
					                return subs;
				                }
				            }
				        }
					}

					GameObject iteratingTemplate = null;
					string iteratingUpgradeEntityTemplateId = entityTemplate.GetComponent<UpgradeComponent>().UpgradeEntityTemplateId;
					do
					{
						iteratingTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(iteratingUpgradeEntityTemplateId);
						// Each step down the chain adds one pending level. If the target is
						// unlocked two upgrades ahead, the result is current level plus 2.
						pendingUpgrades++;
						
						// Hack to get around GH inheritance
						if (iteratingTemplate.HasComponent<TriggerComponent>())
						{
							TriggerComponent entityTemplateTriggerComponent = iteratingTemplate.GetComponent<TriggerComponent>();
					        TriggerData[] triggers = entityTemplateTriggerComponent.GetTriggersByKey("OnUpgradeComplete");
					        if (triggers != null)
					        {
					            for (int i = 0; i < triggers.Length; i++)
					            {
					                TriggerData triggerData = triggers[i];
					                if (triggerData.ActionKey == targetBuilding)
					                {
                                        subs["level"] = (GameState.Player.GetCounterValue("GuildhallLevel") + pendingUpgrades).ToString();
										return subs;
					                }
					            }
					        }
						}

						// The chain ends on an empty upgrade id, once that template's triggers
						// have been read. If none matches, "level" is never set.
						if (iteratingTemplate.HasComponent<UpgradeComponent>() && iteratingTemplate.GetComponent<UpgradeComponent>().UpgradeEntityTemplateId != string.Empty)
						{
							iteratingUpgradeEntityTemplateId = iteratingTemplate.GetComponent<UpgradeComponent>().UpgradeEntityTemplateId;
						}
						else
						{
							break;
						}
					}
					while (iteratingTemplate.HasComponent<UpgradeComponent>());
				}
				break;
			}
		}
		else if (req.LocKey == "General::building_cap")
		{
			subs["buildingName"] = JB.Loc(req.CounterName + "_title", "Buildings");
		}
		
		return subs;
	}

	public static string GetLocalizedString(Requirement req)
	{
        return JB.Loc("requirement_undefined");
	}
}
