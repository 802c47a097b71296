/*
 * Keeps client-side guild state: dirty flags for cached views, the guild leaderboards, display
 * helpers and a cache of recommended guilds. GetGuildRecommendations serves a non-empty cache
 * directly, or stores the callback and queues a request whose success handler fills the cache and
 * then calls it. SetLbTop and SetLbNeighbors rebuild their lists wholesale and sort them by
 * TotalHonor, highest first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class GuildManager
{
		public bool RosterDirty;
		public bool GuildSigilDirty;
    public bool MembersDirty;
    public double MembersUpdateTimestamp;
    public List<string> PolicyOptions = new List<string>(new string[]{"Open","Invite"});

	public double LastLeaderBoardLoadedTime;
	public bool LeaderboardDirty;
	public List<GuildDigest> lbTop;
	public List<GuildDigest> lbNeighbor;
	public int topNeighborRank;

	public List<GuildDigest> LoadedGuildRecommendations;
	protected GuildRecommendationsLoadedHandler m_RecommendationCallback;
	private bool m_shouldUpdateGuildLeaderboard = false;

	public bool ShouldUpdateGuildLeaderboard
	{
		get{ return m_shouldUpdateGuildLeaderboard;}
		set{ m_shouldUpdateGuildLeaderboard = value;}
	}

    public void OnGuildStateUpdated()
    {
        if (ServiceLocator.Chat != null)
        {
            ServiceLocator.Chat.OnGuildStateUpdated();
        }
    }

    public bool MemberLeaderboardDirty
    {
        get
        {
            double timeNow = ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0;
            // Uses server time in seconds and goes stale 300 seconds after the timestamp, e.g.
            // timestamp 1000 and now 1300.5 gives true.
            return (MembersDirty || (timeNow > MembersUpdateTimestamp + 300));
        }
    }

    public string GetSpriteForRole(string role)
    {
        // Any role other than MASTER or OFFICER, including null, gets the member icon.
        if (role == "MASTER")
            return "IconGuildRankLeader@sprite";
        if (role == "OFFICER")
            return "IconGuildRankOfficer@sprite";

        return "IconGuildRankMember@sprite";

    }

    public Color GetGlowColor()
    {
        Color colorObject;

        if (GameState.Player.Guild != null)
        {
            colorObject = Util.HexToColor(GameState.Player.Guild.HeraldColorChoice);
        }
        else
        {
            // Players without a guild get a fixed fallback hex color.
            colorObject = Util.HexToColor("943604");
        }

            // Alpha is set to 100/255, about 0.39, whichever color was chosen.
            colorObject.a = 100f / 255;

        return colorObject;
    }

	public void GetGuildRecommendations(GuildRecommendationsLoadedHandler callback)
	{
		// An empty cache counts as not loaded, so an empty result leads to a new request on every
		// call.
		if (null != LoadedGuildRecommendations && LoadedGuildRecommendations.Count > 0)
		{
			callback.Invoke(LoadedGuildRecommendations);
		}
		else
		{
			// Only one pending callback is kept; a second call before the response replaces the
			// first.
			m_RecommendationCallback = callback;

			ROGuildGetRecommendations GuildGetRecommendationsXact = 
				new ROGuildGetRecommendations {SuccessCallback = OnRecommendationsLoaded};
			GuildGetRecommendationsXact.queue();
		}
	}

	public void OnRecommendationsLoaded(BaseTransaction xact)
	{
		// The cache is reset even when the transaction or its results are missing, leaving an
		// empty list.
		LoadedGuildRecommendations = new List<GuildDigest>();
		
		ROGuildGetRecommendations recommendationsXact = xact as ROGuildGetRecommendations;

		if( recommendationsXact != null && recommendationsXact.LoadedResults != null)
		{
			Dictionary<string, GuildDigest> results = recommendationsXact.LoadedResults;
			foreach(KeyValuePair<string, GuildDigest> kvp in results)
			{
				LoadedGuildRecommendations.Add( kvp.Value );
			}
		}

		// The stored callback is not cleared after use.
		if (m_RecommendationCallback != null)
		{
			m_RecommendationCallback(LoadedGuildRecommendations);
		}

	}
	
	public void SetLbTop(List<object> top)
	{
		lbTop = new List<GuildDigest>();
		foreach (object rawData in top)
		{
			GuildDigest temp = new GuildDigest();
			temp.loadFromServerData(rawData as Dictionary<string, object>);
			lbTop.Add(temp);
		}
		// Sorts by descending TotalHonor; guilds with equal honor keep no guaranteed order.
		lbTop.Sort(
			delegate(GuildDigest x, GuildDigest y)
		{
			if (x.TotalHonor > y.TotalHonor)
			{
				return -1;
			}
			else if (x.TotalHonor < y.TotalHonor)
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
	
	public void SetLbNeighbors(int rank, List<object> neighbors)
	{
		lbNeighbor = new List<GuildDigest>();
		// Stored as given; this class does not derive or check it.
		topNeighborRank = rank;
		foreach (object rawData in neighbors)
		{
			GuildDigest temp = new GuildDigest();
			temp.loadFromServerData(rawData as Dictionary<string, object>);
			lbNeighbor.Add(temp);
		}
		lbNeighbor.Sort(
			delegate(GuildDigest x, GuildDigest y)
		{
			if (x.TotalHonor > y.TotalHonor)
			{
				return -1;
			}
			else if (x.TotalHonor < y.TotalHonor)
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
	
	public List<GuildDigest> LeaderboardTop
	{
		// Returns the stored list itself, so callers share the same instance.
		get{return lbTop;}
	}
	
	public List<GuildDigest> LeaderboardNeighbors
	{
		get{return lbNeighbor;}
	}
	
	public int TopNeighborRank
	{
		get{return topNeighborRank;}
	}
}
