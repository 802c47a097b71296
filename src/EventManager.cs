/*
 * Tracks player progress in timed events and keeps per-event leaderboards cached on the client.
 * Init must run first: it creates the three dictionaries and hooks state loading, so leaderboards
 * are requested once a named player who can see events is known. Track is the entry point for
 * gameplay changes: it matches each active event's actions, grants the event resource and calls
 * UpdatePlayerStanding, which writes the player's score into the cached lists and re-sorts them.
 * Every cache dictionary is keyed by GetEventKey, so a lookup only hits when the template's
 * current start time matches the one the lists were stored under.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventManager
{
	/// <summary>
	/// Compared against realtimeSinceStartup by NeedToLoadLeaderboard; the value 0 is read as never
	/// loaded.
	/// </summary>
	public float LastLeaderboardsLoadedTime;
	/// <summary>
	/// Set by Track whenever an event resource is granted; it shortens the reload wait in
	/// NeedToLoadLeaderboard from 300 to 60 seconds.
	/// </summary>
	public bool LeaderboardDirty;
	protected Dictionary<string, List<PlayerSocial>> EventTopLeaderboards;
	protected Dictionary<string, List<PlayerSocial>> EventNeighborLeaderboards;
	/// <summary>
	/// Per event key, the rank stored with the neighbor list; GetPlayerRankInEvent counts upward
	/// from it.
	/// </summary>
	protected Dictionary<string, int> EventTopNeighborScores;

	public EventManager ()
	{
	}

	public void Init()
	{
		EventTopLeaderboards = new Dictionary<string, List<PlayerSocial>>();
		EventNeighborLeaderboards = new Dictionary<string, List<PlayerSocial>>();
		EventTopNeighborScores = new Dictionary<string, int>();
		// Each state load re-runs the eligibility check in OnUserIdentified and may request the
		// leaderboards again.
		GameState.OnStateLoaded += OnUserIdentified;
	}

	public void OnUserIdentified()
	{
		// Needs a non-null, non-empty screen name and the event permission; otherwise nothing is
		// requested.
		if(GameState.Authentication.ScreenName != null && GameState.Authentication.ScreenName != string.Empty && GameState.Player.CanSeeEvents)
		{
			FetchEventLeaderboards();
		}
	}

	public bool IsEventActive(string entityTemplateId)
	{

		GameObject eventEntity = ServiceLocator.EntityTemplates.getEntityTemplateByName(entityTemplateId);
		if(eventEntity.HasComponent<TimedContentComponent>() && eventEntity.HasComponent<EventComponent>())
		{
			TimedContentComponent timedComponent = eventEntity.GetComponent<TimedContentComponent>();
			EventComponent eventComponent = eventEntity.GetComponent<EventComponent>();
			// Server time is converted from milliseconds to seconds and compared inclusively at
			// both ends, e.g. start 1000, end 2000 and now 2000.0 gives true.
			if(ServiceLocator.time.projectedServerTimeInMilliseconds/1000d >= timedComponent.StartTime &&
				ServiceLocator.time.projectedServerTimeInMilliseconds/1000d <= eventComponent.EventEndTime)
			{
				return true;
			}
			return false;
		}
		// A template lacking either component is treated as always active.
		return true;
	}

	public bool IsEventPayingOut(string entityTemplateId)
	{
		GameObject eventEntity = ServiceLocator.EntityTemplates.getEntityTemplateByName(entityTemplateId);
		if(eventEntity.HasComponent<TimedContentComponent>() && eventEntity.HasComponent<EventComponent>())
		{
			TimedContentComponent timedComponent = eventEntity.GetComponent<TimedContentComponent>();
			EventComponent eventComponent = eventEntity.GetComponent<EventComponent>();
			// Paying out once time has reached both StartTime and EventRewardTime; there is no
			// upper bound.
			if(ServiceLocator.time.projectedServerTimeInMilliseconds/1000d >= timedComponent.StartTime &&
				ServiceLocator.time.projectedServerTimeInMilliseconds/1000d >= eventComponent.EventRewardTime)
			{
				return true;
			}
			return false;
		}
		// Templates without both components count as paying out.
		return true;
	}
	
	public void FetchEventLeaderboards()
	{

		ROGetEventLeaderboardTransaction leaderboardXact = new ROGetEventLeaderboardTransaction();
		// Only queues the request; this class does not read its response here.
		leaderboardXact.queue();
	}

	public bool NeedToLoadLeaderboard{
		get
		{
			// True when dirty and more than 60 s have passed, or when never loaded, or after 300 s
			// regardless; e.g. loaded at 100 and now 170 gives true if dirty and false if not.
			return (LeaderboardDirty && UnityEngine.Time.realtimeSinceStartup - LastLeaderboardsLoadedTime > 60f) ||
				(LastLeaderboardsLoadedTime == 0f || UnityEngine.Time.realtimeSinceStartup - LastLeaderboardsLoadedTime > 300f);
		}
	}

	public string GetEventKey(string entityTemplateId)
	{
		GameObject eventEntity = ServiceLocator.EntityTemplates.getEntityTemplateByName(entityTemplateId);
		// The key is the template id followed by StartTime as text, so runs of the same template
		// with different start times use separate cache entries.
		return entityTemplateId + eventEntity.GetComponent<TimedContentComponent>().StartTime.ToString();
	}

	public List<PlayerSocial> GetEventTopLB(string entityTemplateId)
	{
		// Null means nothing is cached under the event's current key.
		if(EventTopLeaderboards.ContainsKey(GetEventKey(entityTemplateId)))
		{
			return EventTopLeaderboards[GetEventKey(entityTemplateId)];
		}
		return null;
	}

	public List<PlayerSocial> GetEventNeighborLB(string entityTemplateId)
	{
		if(EventNeighborLeaderboards.ContainsKey(GetEventKey(entityTemplateId)))
		{
			return EventNeighborLeaderboards[GetEventKey(entityTemplateId)];
		}
		return null;
	}

	public int GetEventNeighborRank(string entityTemplateId)
	{
		if(EventTopNeighborScores.ContainsKey(GetEventKey(entityTemplateId)))
		{
			return EventTopNeighborScores[GetEventKey(entityTemplateId)];
		}
		// -1 signals that no neighbor list has been stored for this event.
		return -1;
	}

	public int GetPlayerRankInEvent(string entityTemplateId)
	{
		List<PlayerSocial> neighbors = GetEventNeighborLB(entityTemplateId);
		if(neighbors == null || neighbors.Count == 0)
		{
			return -1;
		}
		// The neighbor list is sorted by descending score, so the player's rank is the stored
		// starting rank plus the number of neighbors ahead; e.g. rank 40 with the player third
		// gives 42.
		int neighborRank =  GetEventNeighborRank(entityTemplateId);
		foreach(PlayerSocial neighbor in neighbors)
		{
			if(neighbor.PlayerId ==  GameState.Authentication.PlatformUserId)
			{
				return neighborRank;
			}
			else
			{
				++neighborRank;
			}
		}
		// -1 also when the player is not among the neighbors.
		return -1;
	}

	public void SetEventTopLB(string eventKey, List<object> top)
	{
		// Replaces any earlier list for this key rather than merging.
		EventTopLeaderboards[eventKey] = new List<PlayerSocial>();
		foreach (object rawData in top)
		{
			PlayerSocial temp = new PlayerSocial();
			temp.loadFromServerData(rawData as Dictionary<string, object>);
			// Fabricated entries are dropped before sorting.
			if(!temp.Fabricated)
			{
				EventTopLeaderboards[eventKey].Add(temp);
			}
		}
		SortEventTopLeaderboard(eventKey);
	}

	public void SetEventNeighborLB(string eventKey, int rank, List<object> neighbors)
	{
		EventNeighborLeaderboards[eventKey] = new List<PlayerSocial>();
		// The rank is stored even if every neighbor entry is dropped as fabricated.
		EventTopNeighborScores[eventKey] = rank;
		foreach (object rawData in neighbors)
		{
			PlayerSocial temp = new PlayerSocial();
			temp.loadFromServerData(rawData as Dictionary<string, object>);
			if(!temp.Fabricated)
			{
				EventNeighborLeaderboards[eventKey].Add(temp);
			}
		}
		SortEventNeighborLeaderboard(eventKey);
	}

	public void UpdatePlayerStanding(string entityTemplateId, string resourceName)
	{
		// Inactive events leave the cached boards untouched.
		if(!ServiceLocator.EventManager.IsEventActive(entityTemplateId))
		{
			return;
		}
		string key = GetEventKey(entityTemplateId);
		PlayerSocial thePlayer = null;
		// Without a neighbor list for this key the standing is not updated at all.
		if(EventNeighborLeaderboards.ContainsKey(key) && EventNeighborLeaderboards[key] != null )
		{
			List<PlayerSocial> searchList = EventNeighborLeaderboards[key];

			foreach(PlayerSocial neighbor in searchList)
			{
				if(neighbor.PlayerId == GameState.Authentication.PlatformUserId)
				{
					// The player's entry takes the current event resource total as its score, not
					// an increment.
					neighbor.EventScores[key] = Convert.ToInt32(GameState.Player.GetEventResourceValue(resourceName, ServiceLocator.EventManager.GetEventKey(entityTemplateId)));
					thePlayer = neighbor;
					break;
				}
			}
		}
		else
		{
			return;
		}

		List<PlayerSocial> topList = EventTopLeaderboards[key];

		// A rank beyond the top list's length means the player is below the top list.
		if(GetPlayerRankInEvent(entityTemplateId) > topList.Count)
		{
			// Tying or beating the last top entry promotes the player: that entry is removed, the
			// player added, the top list re-sorted and the neighbor list for the key set to null,
			// so later calls return early at the neighbor check until neighbors are stored again.
			if(topList[topList.Count-1].EventScores[key] <= thePlayer.EventScores[key])
			{
				EventNeighborLeaderboards[key] = null;
				EventTopLeaderboards[key].RemoveAt(topList.Count-1);
				EventTopLeaderboards[key].Add(thePlayer);
				SortEventTopLeaderboard(key);
			}
			else
			{
				SortEventNeighborLeaderboard(key);
			}
		}
		else
		{

			// The player is already in the top list, so the same total is copied into that entry.
			foreach(PlayerSocial player in EventTopLeaderboards[key])
			{
				if(player.PlayerId == GameState.Authentication.PlatformUserId)
				{
					player.EventScores[key] = Convert.ToInt32(GameState.Player.GetEventResourceValue(resourceName, ServiceLocator.EventManager.GetEventKey(entityTemplateId)));
					break;
				}
			}
			SortEventTopLeaderboard(key);
		}
	}

	protected void SortEventTopLeaderboard(string key)
	{
		// Orders by descending score for this key; an entry with no score map or no score for the
		// key counts as 0. List.Sort is not stable, so equal scores may change order.
		EventTopLeaderboards[key].Sort(
			delegate(PlayerSocial x, PlayerSocial y)
			{
				int xScore = 0;
				int yScore = 0;
				if (x.EventScores != null && x.EventScores.ContainsKey(key))
				{
					xScore = x.EventScores[key];
				}
				if (y.EventScores != null && y.EventScores.ContainsKey(key))
				{
					yScore = y.EventScores[key];
				}
				if (xScore > yScore)
				{
					return -1;
				}
				else if (xScore < yScore)
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
			);
	}

	protected void SortEventNeighborLeaderboard(string key)
	{



		// Same descending-score ordering as SortEventTopLeaderboard, applied to the neighbor list.
		EventNeighborLeaderboards[key].Sort(
			delegate(PlayerSocial x, PlayerSocial y)
			{

				int xScore = 0;
				int yScore = 0;
				if (x.EventScores != null && x.EventScores.ContainsKey(key))
				{
					xScore = x.EventScores[key];
				}
				if (y.EventScores != null && y.EventScores.ContainsKey(key))
				{
					yScore = y.EventScores[key];
				}
				if (xScore > yScore)
				{
					return -1;
				}
				else if (xScore < yScore)
				{
					return 1;
				}
				else
				{
					return 0;
				}

			}
			);
	}

	public void Track(string key, int delta, string source)
	{

		// Players who cannot see events accrue nothing.
		if(!GameState.Player.CanSeeEvents)
		{
			return;
		}

		List<GameObject> events = ServiceLocator.EntityTemplates.Index.GetEntitiesByTag("event");
		foreach(GameObject eventComponent in events)
		{
			// Only templates tagged event that carry an EventComponent and are currently active
			// are considered.
			if(eventComponent.HasComponent<EventComponent>() && IsEventActive(eventComponent.GetEntityTemplateId()))
			{
				EventComponent evt = eventComponent.GetComponent<EventComponent>();
				foreach(EventAction eventAction in evt.Actions)
				{
					// An empty Key or Source acts as a wildcard for that field.
					if((string.IsNullOrEmpty(eventAction.Key) || eventAction.Key.Equals(key)) && 
					   (string.IsNullOrEmpty(eventAction.Source) || eventAction.Source.Equals(source)))
					{
						// At least one of Key and Source must be set, so an action with both empty
						// never fires; Increment fires only for positive deltas, Decrement only
						// for negative ones, Delta for any.
						if(	(!string.IsNullOrEmpty(eventAction.Key) || !string.IsNullOrEmpty(eventAction.Source)) && 
						   (eventAction.Type == "Increment" && delta > 0 ||
						 	eventAction.Type == "Decrement" && delta < 0 ||
						 	eventAction.Type == "Delta"))
						{
							ServiceLocator.EventManager.LeaderboardDirty = true;
							// The grant is delta times the action's Multiplier, e.g. delta 3 with
							// Multiplier 2 grants 6; one call grants several times if several
							// actions match.
							GameState.Player.GrantEventResource(evt.Resource, ServiceLocator.EventManager.GetEventKey(eventComponent.GetEntityTemplateId()), (delta*eventAction.Multiplier));
							UpdatePlayerStanding(eventComponent.GetEntityTemplateId(), evt.Resource);
						}
					}
				}
			}
		}
	}

}
