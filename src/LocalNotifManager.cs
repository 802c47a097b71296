/*
 * Gathers Android local notifications into ten priority buckets and schedules them all through
 * EtceteraAndroid in a single flush. ReallyScheduleAllNotifs first cancels the ids saved on the
 * previous run. It then queues reactivation reminders and a quest reminder, walks the active map's
 * fixtures to queue timers for upgrades, recruitment, processing, crafting, research, energy and
 * harvest capacity, and adds shield, event and chest reminders before calling FlushPendingNotifs.
 * The flush applies the master-tuning floors to every bucket except priority 1, and the ids it
 * gets back are joined with "_" and saved under "AndroidLNIDs" for the next cancel. Nothing is
 * queued while PlayerPreferences.NotifsOn is false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Prime31;

public class LocalNotifManager
{
	/// <summary>
	/// One queued notification. timeToNotif is the delay in seconds, counted from when the flush
	/// schedules it.
	/// </summary>
	private class NotifItem
	{
		public string notifString;
		public int timeToNotif;
	}
	
	/// <summary>
	/// Counts items actually queued; items dropped for disabled notifications or a non-positive
	/// delay are not counted. The fixture loop reads it as a cap, and CancelLocalNotifs resets it.
	/// </summary>
	private int notifCount = 0;
	/// <summary>
	/// Counts priority 2–10 items sent at or under the time floor. It persists across flushes and
	/// is reset only by CancelLocalNotifs.
	/// </summary>
	private int floorCount = 0;
	/// <summary>
	/// Holds the platform ids returned by the flush. They are persisted as one string and cleared
	/// by CancelLocalNotifs.
	/// </summary>
	private List<int> notificationIds = new List<int>();
	/// <summary>
	/// The index is priority minus one, so priorities 1 to 10 are valid and any other value throws.
	/// </summary>
	private List<NotifItem>[] notifTable = new List<NotifItem>[10];

	public bool UseOnDemand = false;

	public LocalNotifManager() 
	{
	}
	
	public void LocalNotifImmediate(string title, string body, string ticker)
	{
		if (!PlayerPreferences.NotifsOn)
		{
			return;
		}

		// Fires with a zero delay and bypasses the buckets and floors. Its id is not recorded, so
		// CancelLocalNotifs does not cancel it.
		EtceteraAndroid.scheduleNotification(new AndroidNotificationConfiguration(0L, title, body, ticker));
	}
	
	// timeToNotif - seconds until notification fires, notifString - text to display
	private void ScheduleLocalNotif(int timeToNotif, string notifString, int notifPriority, bool parseForPlatform = true)
	{	
		if (!PlayerPreferences.NotifsOn)
		{
			return;
		}

		// Timers that have already elapsed produce zero or negative delays and are dropped here.
		if(timeToNotif <= 0)
		{
			return;
		}
		
		// Buckets are created on first use, and each flush replaces the whole table.
		if(notifTable.ElementAt(notifPriority-1) == null)
		{
			notifTable[notifPriority - 1] = new List<NotifItem>();
		}
		NotifItem item = new NotifItem();
		item.notifString = notifString;
		item.timeToNotif = timeToNotif;
		notifTable[notifPriority - 1].Add(item);
		notifCount++;
	}
	public void FlushPendingNotifs()
	{
		int LNTimeFloor = Convert.ToInt32(MasterTuningComponent.Instance.LNTimeFloor);
		int LNQuantityFloor = Convert.ToInt32(MasterTuningComponent.Instance.LNQuantityFloor);

		// Buckets are sent in priority order, so the lower-numbered priorities use up the quantity
		// floor first.
		for(int priority = 0; priority < notifTable.Length; priority++)
		{
			if(notifTable.ElementAt(priority) == null)
			{
				continue;
			}

			foreach(NotifItem item in notifTable[priority])
			{
				// priority 1 means always send, else its subject to the floors (inside these if statements send only if true)
				if(priority == 0 || (item.timeToNotif > LNTimeFloor) ||  floorCount < LNQuantityFloor)
				{
					// Only priority 2+ items at or under the time floor use the quota. Example
					// with floors of 3600s and 2: a priority-3 item at 7200s is sent uncounted;
					// priority-2 items at 600s, 900s and 1200s send the first two (floorCount 1,
					// then 2) and skip the third. A priority-1 item at 600s is sent and not
					// counted.
					if(priority > 0 && item.timeToNotif <= LNTimeFloor) {
						floorCount++;
					}

					// The title is the localized game title, and the notification text is used as
					// both body and ticker.
					int generatedId = EtceteraAndroid.scheduleNotification(new AndroidNotificationConfiguration((long)item.timeToNotif, JB.Loc("GAME_TITLE", "General"), item.notifString, item.notifString));
					notificationIds.Add(generatedId);
				}
			}
		}

		// At the end of the call, zero out our data structure
		notifTable = new List<NotifItem>[10];
	}

	public void TestLocalNotif(int timeToNotif, string notifString, bool parseForPlatform = true)
	{
		// Test notifications always use priority 1, so the floors never filter them.
		ScheduleLocalNotif(timeToNotif, notifString, 1, parseForPlatform);
	}
	
	public void ScheduleAllNotifs()
	{
		if (UseOnDemand)
		{
			ReallyScheduleAllNotifs();
		}
	}
	
	// this is the real call but ScheduleAllNotifs has a feature flag
	public void ReallyScheduleAllNotifs()
	{
		// Cancelling first removes everything saved from the last pass and resets the counters, so
		// each pass replaces the schedule instead of adding to it.
		CancelLocalNotifs();

		// reactivation notifications
		int[] reactivationNotifDays = new int[]{1,2,3,5,7,10,14,17,20,24,27,30,35,42,50,60,70,80,90};

		for(int i = 0; i < reactivationNotifDays.Length; ++i)
		{
			double secondsTilNotif = reactivationNotifDays[i] * Constants.HOURS_PER_DAY * Constants.MIN_PER_HOUR * Constants.SEC_PER_MIN;

			// There are 19 reminder days, and (i%3)+1 rotates the body key through three texts (1,
			// 2, 3, 1, …). All use priority 1, so the floors never drop them.
			if(secondsTilNotif > 0)
			{
				// the quantity_floor flag will prevent too many LNs from being sent should the player not restart App
				ServiceLocator.LocalNotifManager.ScheduleLocalNotif((int)secondsTilNotif, JB.Loc("pn_reactivation_body_"+((i%3)+1).ToString()), 1, false);
			}
		}
		
		int time = ServiceLocator.QuestManager.GetTimeTilNextComplete();

		if(time > 0)
		{
			string questName = JB.Loc(ServiceLocator.QuestManager.GetNextCompleteName(), "Quests");
			ServiceLocator.LocalNotifManager.ScheduleLocalNotif(time, JB.LocWithParams("pn_quest_body", Hash.Create(("quest_name"),
					(questName))), 2, false);
		}
		
		// Reset here so the cap of five in the fixture loop counts only fixture items, not the
		// reactivation and quest items.
		notifCount = 0;
		
		MapScene scene = ServiceLocator.SceneManager.GetActiveScene() as MapScene;

		// if the scene is alive...
		if (scene != null)
		{		
			Dictionary<string, int> resourceTable = new Dictionary<string, int>();
			// Double.MinValue marks "no crafting found". The check after the loop skips it.
			double warCollegeWaitTime = Double.MinValue;
			bool warCollegePluralString = false;

			foreach (InteractionController ic in scene.FixtureControllers)
			{	
				// The count is only checked before each fixture, and one fixture can queue several
				// items, so the total can pass five. Items queued after the loop are not capped.
				if (notifCount >= 5)
				{
					break;
				}
				
				// Skips destroyed controllers and fixtures that have no persistent data.
				if (ic == null || !GameState.Map.Fixtures.ContainsKey(ic.EntityId))
				{
					continue;
				}
				
				EntityPersistentData buildingData = GameState.Map.Fixtures[ic.EntityId];
			
				// UPGRADE
				if (ic.IsUpgrading())
				{
					// Server time is converted from milliseconds to seconds. Upgrade level 0 sends
					// the "building complete" text; otherwise the text shows the next level, so
					// level 2 appears as 3.
					int secondsTilNotif  = (int)(buildingData.Upgrade.UpgradeCompleteTime - (ServiceLocator.time.projectedServerTimeInMilliseconds/1000d));
					
					if (secondsTilNotif > 0)
					{
						if (buildingData.Upgrade.UpgradeLevel == 0)
						{
							ScheduleLocalNotif(secondsTilNotif, 
								JB.LocWithParams("pn_building_complete", 
									Hash.Create(("building"),(JB.Loc(buildingData.EntityTemplateId + "_title", "Buildings")))),
								1, true);
						}
						else
						{
							ScheduleLocalNotif(secondsTilNotif, 
								JB.LocWithParams("pn_building_upgraded", 
									Hash.Create(("building"),(JB.Loc(buildingData.EntityTemplateId + "_title", "Buildings")),
									("level"), (buildingData.Upgrade.UpgradeLevel+1).ToString())),
								1, true);
						}
					}
				}
				
				// RECRUITMENT
				if (buildingData.Recruitment != null && buildingData.Recruitment.HeroResult != null
					&& !string.IsNullOrEmpty(buildingData.Recruitment.HeroResult.EntityTemplateId))
				{
					GameObject heroET = ServiceLocator.EntityTemplates.getEntityTemplateByName(buildingData.Recruitment.HeroResult.EntityTemplateId);
					// The finish time is the template's recruitment time plus the start time. If
					// it has already passed, the delay is negative and ScheduleLocalNotif drops
					// it.
					double recruitWaitTime = heroET.GetComponent<StatisticsComponent>().RecruitmentTime + buildingData.Recruitment.RecruitmentStartTime 
						- (ServiceLocator.time.projectedServerTimeInMilliseconds/1000d);
					ScheduleLocalNotif((int)recruitWaitTime,  JB.Loc("pn_recruit_complete"), 3, true);
				}
				
				// PROCESSING
				if (buildingData.Processing != null && buildingData.Processing.Residents != null 
					&& buildingData.Processing.Residents.Count > 0)
				{
					// Only the first resident and its first start time are used.
					EntityPersistentData heroData = buildingData.Processing.Residents[0];
					GameObject heroET = ServiceLocator.EntityTemplates.getEntityTemplateByName(heroData.EntityTemplateId);
					double processWaitTime = heroET.GetComponent<StatisticsComponent>().OathTime 
							+ buildingData.Processing.ProcessingStartTime[0] - (ServiceLocator.time.projectedServerTimeInMilliseconds/1000d);
					ScheduleLocalNotif((int)processWaitTime, 
						JB.LocWithParams("pn_process_complete", 
							Hash.Create(("hero"),(JB.Loc(heroData.EntityTemplateId, "Classes")))),
						5, true);
				}
							
				// PVP CRAFTING
				if (buildingData.PvpCrafting != null && buildingData.PvpCrafting.CurrentProductions != null
						&& buildingData.PvpCrafting.CurrentProductions.Count > 0 )
				{
					double pvpWaitTime = 0;
					// Adds up the remaining time of every unfinished production rather than taking
					// the longest: 100s and 250s left give 350s. The plural text is chosen when
					// there is more than one slot and at least one is unfinished.
					for (int i = 0; i < buildingData.PvpCrafting.CurrentProductions.Count; i++)
					{
						if (buildingData.PvpCrafting.CurrentProductions[i] != null)
						{
							GameObject itemET = ServiceLocator.EntityTemplates.getEntityTemplateByName(buildingData.PvpCrafting.CurrentProductions[i].ItemName);
							double finishTime = itemET.GetComponent<ShopComponent>().ProcessTime + 
								buildingData.PvpCrafting.CurrentProductions[i].SortTime;
							if(ServiceLocator.time.projectedServerTimeInMilliseconds/1000d < finishTime){
								pvpWaitTime += finishTime - (ServiceLocator.time.projectedServerTimeInMilliseconds/1000d);
								if(buildingData.PvpCrafting.CurrentProductions.Count > 1)
									warCollegePluralString = true;
							}
						}
					}
					// Each crafting fixture overwrites this value, so only the last one's total is
					// scheduled after the loop.
					warCollegeWaitTime = pvpWaitTime;
				}
				
				// RESEARCH
				if (buildingData.Research != null && buildingData.Research.ActiveResearch != null)
				{
					int researchWaitTime = 0;

					foreach (KeyValuePair<string, int> researchAction in buildingData.Research.ActiveResearch)
					{
						ResearchComponent researchComponent = ServiceLocator.EntityTemplates.getEntityTemplateByName(researchAction.Key).GetComponent<ResearchComponent>();
						
						// Each entry pairs a research template id with a start time in seconds.
						// Every unfinished entry overwrites the wait, so the last one in
						// enumeration order wins.
						if (researchComponent.DurationSeconds + researchAction.Value > ServiceLocator.time.projectedServerTimeInMilliseconds/1000d)
						{							
							researchWaitTime = (researchComponent.DurationSeconds + researchAction.Value) - (int)(ServiceLocator.time.projectedServerTimeInMilliseconds/1000d);
						}						
					}

					// Research that finishes within 300 seconds gets no notification.
					if(researchWaitTime > 300) {
						ScheduleLocalNotif(researchWaitTime, JB.Loc("pn_lab_ready"), 10, true);
					}
				}

				// CRYPT ENERGY
				if (buildingData.BuildingEnergy != null && buildingData.BuildingEnergy.CompletionTime > ServiceLocator.time.projectedServerTimeInMilliseconds/1000d)
				{
					// Queued only when the energy completion time is still in the future.
					ScheduleLocalNotif((int)(buildingData.BuildingEnergy.CompletionTime - (ServiceLocator.time.projectedServerTimeInMilliseconds/1000d)), JB.Loc("pn_crypt_ready"), 8, true);
				}
				
				// RESOURCES
				if (ic.gameObject.HasComponent<HarvestInteraction>())
				{
					GameObject buildingET = ServiceLocator.EntityTemplates.getEntityTemplateByName(ic.EntityTemplateId);
					HarvestComponent harvestComponent = buildingET.GetComponent<HarvestComponent>();
					
					// For each harvested resource, keeps the shortest time for any building to
					// fill. For example, capacity 500, amount 200.5 and rate 2 give 299 remaining
					// and floor(149.5) = 149 seconds.
					double amount = harvestComponent.GetCurrentHarvestValue(buildingData);

					if (amount < harvestComponent.HarvestCapacity)
					{
						if (!resourceTable.ContainsKey(harvestComponent.HarvestResource))
						{
							// int.MaxValue is a starting value that any real time will replace.
							resourceTable[harvestComponent.HarvestResource] = int.MaxValue;
						}
						
						int currentResourceTime = resourceTable[harvestComponent.HarvestResource];
						double rate = harvestComponent.GetCurrentHarvestRate(buildingData);
						int remainingHarvest = (int)(harvestComponent.HarvestCapacity - amount);
						
						if (remainingHarvest > 0)
						{
							int crTime = (int)Mathf.Floor(remainingHarvest / (float)rate);
         
         	      			if (crTime < currentResourceTime)
							{
								resourceTable[harvestComponent.HarvestResource] = crTime;
							}
							
						}
						
					}
				}
			}
			
			// Skips the Double.MinValue marker and totals of zero.
			if(warCollegeWaitTime > 0 && warCollegeWaitTime < Double.MaxValue)
			{
				if(warCollegePluralString)
				{
					ScheduleLocalNotif((int)warCollegeWaitTime, JB.Loc("pn_war_college_ready_plural"), 4, true);
				}
				else
				{
					ScheduleLocalNotif((int)warCollegeWaitTime, JB.Loc("pn_war_college_ready"), 4, true);
				}
			}

			// SHIELD
			if(GameConstants.SUPPORT_SHIELD_LN)
			{
				// Only applies with more than 45 minutes of shield left. The notification fires 15
				// minutes before the shield ends, so 60 minutes left schedules it at 45.
				if (GameState.Player != null && GameState.Player.ShieldTimeRemaining > (45 * Constants.SEC_PER_MIN))
				{
					int reducedShieldTime = GameState.Player.ShieldTimeRemaining - (15 * Constants.SEC_PER_MIN);
					ScheduleLocalNotif(reducedShieldTime, JB.Loc("pn_shield_running_out"), 1, true);
				}
			}
			
			// EVENT
			ScheduleEventLocalNotifs();

			// CHEST!!
			ScheduleTreasureChestNotifs();

			// CONTINUE RESOURCE SCHEDULING
			if (resourceTable.ContainsKey("e_resource_coin"))
			{
				// Coins, mines and food use priorities 6, 7 and 9, so they are more likely to be
				// dropped by the quantity floor than earlier buckets.
				ScheduleLocalNotif(resourceTable["e_resource_coin"], JB.Loc("pn_collect_coins"), 6, true);
			}
			
			if (resourceTable.ContainsKey("e_resource_upgradematerials"))
			{
				ScheduleLocalNotif(resourceTable["e_resource_upgradematerials"], JB.Loc("pn_collect_mines"), 7, true);
			}
			
			if (resourceTable.ContainsKey("e_resource_food"))
			{
				ScheduleLocalNotif(resourceTable["e_resource_food"], JB.Loc("pn_collect_food"), 9, true);
			}
		}

		FlushPendingNotifs();

		// Joins the ids with underscores, so ids 4, 7 and 9 give "4_7_9". An empty list saves an
		// empty string.
		string idString = string.Empty;

		foreach(int id in notificationIds)
		{
			if(idString == string.Empty)
			{
				idString = id.ToString();
			}
			else
			{
				idString += "_" + id.ToString();
			}
		}

		ServiceLocator.persistence.setProperty("AndroidLNIDs", idString);
		ServiceLocator.persistence.saveAll();
	}

	protected void ScheduleTreasureChestNotifs()
	{
		ScheduleTreasureChestNotif("e_shop_collection_01");
		ScheduleTreasureChestNotif("e_shop_collection_02");
	}

	/// <summary>
	/// The tick time is treated as milliseconds and integer-divided into seconds. A notification is
	/// queued only if the chest is not full and the next tick is more than 10 minutes away: 754321
	/// ms becomes 754 s, which is queued at priority 1.
	/// </summary>
	protected void ScheduleTreasureChestNotif(string etid)
	{
		// if the chest isn't full
		if (GameState.Player.GetResourceValue(etid) < GameState.Player.GetMaxValue(etid))
		{
			// get the ms til the next chest spawn
			int secondsTilNotif = GameState.Player.GetTimeUntilNextTick(etid);

			// make sure we use an int version of that in seconds
			int roundedSTIL = (secondsTilNotif / 1000);

			// limit the amount of chest LNs to a reasonable number
			if (roundedSTIL > (10 * Constants.SEC_PER_MIN))
			{
				// schedule the ln
				ScheduleLocalNotif(roundedSTIL, JB.Loc("pn_collect_treasure"), 1, true);
			}
		}
	}

	public void ScheduleEventLocalNotifs()
	{
		List<GameObject> events = ServiceLocator.EntityTemplates.Index.GetEntitiesByTag("event");
		string eventName = null;
		bool eventNameNull = true;

		foreach(GameObject et in events){
			// If several events are active, the last one in tag order is used.
			if(ServiceLocator.EntityTemplates.IsEntityTemplateActive(et.GetEntityTemplateId()))
			{
				eventName = et.GetEntityTemplateId();
				eventNameNull = false;
			}
		}

		if(!eventNameNull)
		{
			GameObject eventET = ServiceLocator.EntityTemplates.getEntityTemplateByName(eventName);
			EventComponent eventComponent = eventET.GetComponent<EventComponent>();
					
			string remoteEventKey = ServiceLocator.EventManager.GetEventKey(eventName);
			string eventResourceName = eventComponent.Resource;
			double amount = GameState.Player.GetEventResourceValue(eventResourceName, remoteEventKey);

			// Event reminders are queued only when the player holds some of the event's resource.
			if(amount > 0)
			{
				double time = eventComponent.EventEndTime - (ServiceLocator.time.projectedServerTimeInMilliseconds/1000d);
				string timeString = string.IsNullOrEmpty(eventComponent.EventTitleOverride) ? JB.Loc(eventName+"_title") : eventComponent.EventTitleOverride;

				// The "ended" notice needs more than 15 minutes left. The "ends soon" notice, one
				// hour before the end, needs more than 6 hours left. Both use priority 1.
				if(time > 15 * Constants.SEC_PER_MIN)
				{
					ScheduleLocalNotif(
							(int) time, 
							JB.LocWithParams("pn_event_ended", Hash.Create (("eventName"),(timeString))), 
							1);	
				}
							
				if(time > 6 * Constants.SEC_PER_HOUR)
				{
					ScheduleLocalNotif(
							(int) time - Constants.SEC_PER_HOUR, 
							JB.LocWithParams("pn_event_ends_soon", Hash.Create (("eventName"),(timeString))), 
							1);
				}
			}
		}
		
	}
	
	// cancel ALL scheduled notifications
	public void CancelLocalNotifs()
	{

		// With no saved key, nothing is cancelled on the platform, but the in-memory counters are
		// still reset below.
		if(ServiceLocator.persistence.hasProperty("AndroidLNIDs"))
		{
			string idsString = ServiceLocator.persistence.getProperty("AndroidLNIDs");

			if(idsString != string.Empty) // idsString should never be empty when IDs pref is set, but just to be safe
			{
				string[] ids = idsString.Split('_');

				foreach(string id in ids)
				{
					EtceteraAndroid.cancelNotification(Convert.ToInt32(id));
				}
			}

			// Clears the saved ids once they have been cancelled, so a second call cancels
			// nothing.
			ServiceLocator.persistence.setProperty("AndroidLNIDs", string.Empty);
			ServiceLocator.persistence.saveAll();
		}

		notificationIds = new List<int>();
		notifCount = 0;
		floorCount = 0;
	}

	/// <summary>
	/// Cancels one platform id without touching the saved id string or notificationIds.
	/// </summary>
	public void CancelLocalNotif(int id)
	{
		EtceteraAndroid.cancelNotification(id);
	}
}
