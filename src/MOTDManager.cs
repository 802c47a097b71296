using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Very basic Daily Messaging. No support for view tracking or popup triggers.
/// 
/// Basic message layout support (using Generic 3in1 Template)
/// Top text = Header
/// Middle text = sub-header
/// Bottom text = Main text
/// (it is storytime after all)
/// </summary>

public class MOTDManager
{
	public MOTDManager() {}
	
	// pre-serverside will pass back the "all time" DM list instead of just Today's stuff
	public List<DailyMessageComponent> GetAllDailyMessages()
	{
		List<DailyMessageComponent> myMessages = new List<DailyMessageComponent>();

		if(!GameState.Player.HasCompletedFTUE)
		{
			return myMessages;
		}
			
		string lastPlayerCheckin = ServiceLocator.persistence.getProperty("last_motd_message_seen");
		double lastPlayerCheckinTime = 0;
		if (!string.IsNullOrEmpty(lastPlayerCheckin))
		{
			lastPlayerCheckinTime = Convert.ToDouble(lastPlayerCheckin);
		}
		
		// all messages from the data are returned, we need to filter down them down to
		// only those that are valid (inside the time)
		List<GameObject> motdET = ServiceLocator.EntityTemplates.Index.GetEntitiesByTag("motd");
		
		// Converts milliseconds to seconds to match the message start and end times.
		double gameTime = ServiceLocator.time.gameTime/Constants.MSEC_PER_SEC;
		
		foreach (GameObject obj in motdET)
		{
			DailyMessageComponent m = obj.GetComponent<DailyMessageComponent>();
			
			// if the message is valid to be shown by time constraints...
			if (m != null)
			{
				// Both bounds are exclusive: a message is not shown at exactly its start or end
				// second.
				if (m.StartTime < gameTime && m.EndTime > gameTime) 
				{										
					myMessages.Add(m);
				}
			}
		}
		
		myMessages.Sort(CompareEntriesByTime);
		return myMessages;
	}
	
	// Indicates a "Message Popup" has taken place
	// forced is a bool indicating Automatic vs Forced Popup
	public void RecordImpression(DailyMessageComponent dmc, bool forced)
	{
		
	}
	
	public void CheckForNewMOTDs()
	{
		// we call this outside of the login server handshake
		// so we need a simple way to get un-dismissed messages
		List<GameObject> motdET = ServiceLocator.EntityTemplates.Index.GetEntitiesByTag("motd");
		double serverTime = ServiceLocator.time.gameTime/Constants.MSEC_PER_SEC;
		int unseenMotd = 0;
		foreach (GameObject obj in motdET)
		{
			DailyMessageComponent m = obj.GetComponent<DailyMessageComponent>();
			
			// if the message is valid to be shown by time constraints...
			if (m != null)
			{
				if (m.StartTime < serverTime && m.EndTime > serverTime
					&& m.ShouldAutoPop())
				{
					unseenMotd++;
				}
			}
		}

		// Counts, not stores, the live auto-pop messages; the count is overwritten on every call.
		GameState.NumberOfOutstandingMOTDs = unseenMotd;
	}
	
	/// <summary>
	/// Sorts newest first by start time; start times are truncated to int before comparing.
	/// </summary>
	public static int CompareEntriesByTime(DailyMessageComponent a, DailyMessageComponent b)
	{
		int aLoginTime = Convert.ToInt32(a.StartTime);
		int bLoginTime = Convert.ToInt32(b.StartTime);
		
		// start time of a > start time of b
		if (aLoginTime > bLoginTime)
		{
			return -1;
		}
		else if (bLoginTime > aLoginTime)
		{
			return 1;
		}
			
		return 0;
	}
}
