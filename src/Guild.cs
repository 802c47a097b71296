/*
 * Holds the client-side model of a guild, built from server dictionaries, along with a lighter
 * digest type and the invite and member records it uses. loadFromServerData recreates every
 * collection and fills Roster and MemberById from the same GuildMember objects, so later edits
 * through either one are seen by both. Each roster action (promote, demote, kick, accept) first
 * stores its callback in a field and queues a transaction. When the response comes back, the
 * matching Handle method updates the local roster, broadcasts on the "Alliance" chat channel and
 * then calls the stored callback. Resources are read and written through each entity template's
 * ResourceComponent, whose Storage value picks the wallet, inventory or leaderboard dictionary.
 * Regenerating resources are topped up lazily whenever they are read, using per-resource
 * timestamps kept in Tickers.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Guild
{
    /// <summary>
    /// These role strings are compared with GuildMember.Role. The plain member role is written as
    /// the literal "MEMBER" in the handlers below.
    /// </summary>
    public const string RANK_MASTER = "MASTER";
    public const string RANK_OFFICER = "OFFICER";
    /// <summary>
    /// Members holding this role are left out of SortedMembers, and RoleFriendlyName shows them as
    /// "SecretLeader". They still count toward Roster.Count in IsFull.
    /// </summary>
    public const string RANK_SECRETMASTER = "SECRETMASTER";

    public const int MAX_LEVEL = 100;

    public string GuildId;
    public string GuildName;
    /// <summary>
    /// Ordered member list. MemberById indexes the same objects by UserId. loadFromServerData,
    /// removeMember and HandleGuildApprovalResponse keep the two in step.
    /// </summary>
    public List<GuildMember> Roster;
    public List<MemberReward> MemberRewards;

    public string GuildMOTD;
    /// <summary>
    /// Lookup used by GetRankForPlayer and the social merge. Other roster queries scan Roster
    /// instead.
    /// </summary>
    public Dictionary<string, GuildMember> MemberById;

    //Heraldry
    public string Herald;
    /// <summary>
    /// Filled from the "HeraldColorChoice" key. The foreground value below comes from the key
    /// "HeraldForegoundColorChoice", spelled exactly as it is here.
    /// </summary>
    public string HeraldColorChoice;
    public string HeraldForegroundColorChoice;

    //Stats
    public Dictionary<string, double> Counters;
    public Dictionary<string, object> Maps;

    //Resources
    public Wallet Wallet;
    public Inventory Inventory;

    /// <summary>
    /// Values of resources whose Storage is "leaderboard", keyed by entity template id. Replaced
    /// with an empty dictionary on every load and written by _setResourceRaw and
    /// ProcessLeaderboardCurrencyUpdates.
    /// </summary>
    public Dictionary<string, double> LBCurrency;
    /// <summary>
    /// Per regenerating resource, keyed by template id: the gameTime up to which regen has been
    /// credited. Emptied on every load, so the first read afterwards restarts the regen clock.
    /// </summary>
    public Dictionary<string, double> Tickers;
    /// <summary>
    /// Receives entries through initEvents.
    /// </summary>
    public Dictionary<string, Dictionary<string, object>> Events;

    //Leaderboards
    public bool LeaderboardDirty = false;

    //Level
    public int Level;
    public int XpInLevel;

    //Chat
    public string RealTimeChannel;
    public long CreatedOnDate;
    public List<GuildInvite> SentGuildInvites;
    /// <summary>
    /// Pending join requests read from "PendingInvites". Accepting or declining one removes it
    /// through removeInvite.
    /// </summary>
    public List<GuildMember> ReceivedGuildRequests;
    /// <summary>
    /// Role of the authenticated player, captured while the roster is parsed. It keeps its earlier
    /// value if that player is not in the roster.
    /// </summary>
    public string MyRole;

    //Extra Stuff
    public double LoadedOnDate;
    public string Description;
    public string Policy;
    public int TotalTrophies;
    /// <summary>
    /// Read from the server key "MinTrophies".
    /// </summary>
    public int RequiredTrophies;

    /// <summary>
    /// There is one callback slot per action type. If a second request of the same type is queued
    /// before the first response arrives, both responses go to the newer callback.
    /// </summary>
    protected GuildInviteResponseHandler m_GuildInviteResponseHandler;
    protected GuildMapUnlockResponseHandler m_GuildMapUnlockResponseHandler;
    protected GuildActionResponseHandler m_GuildPromoteResponseHandler;
    protected GuildActionResponseHandler m_GuildDemoteResponseHandler;
    protected GuildActionResponseHandler m_GuildKickResponseHandler;

    #region Util
    public Guild()
    {
    }

    /// <summary>
    /// Compares by GuildId rather than by reference, so a freshly reloaded Guild object for the
    /// same guild still counts as the player's guild.
    /// </summary>
    public bool IsPlayerGuild
    {
        get { return GameState.Player != null && GameState.Player.Guild != null && GameState.Player.Guild.GuildId == this.GuildId; }
    }

    /// <summary>
    /// The update types used here ("refresh", "thresholdCrossed", "updateMOTD", "updateHerald",
    /// "mapUnlock") are passed to the chat service unchanged, with an optional string parameter.
    /// </summary>
    public void BroadcastUpdate()
    {
        this.SendGuildUpdate("refresh", null);
    }

    public void BroadcastThresholdCrossed()
    {
        this.SendGuildUpdate("thresholdCrossed", null);
    }

    public void BroadcastMOTDUpdate(string newMOTD)
    {
        this.SendGuildUpdate("updateMOTD", newMOTD);
    }

    public void BroadcastHeraldUpdate(string newHerald)
    {
        this.SendGuildUpdate("updateHerald", newHerald);
    }

    public void BroadcastMapUnlock()
    {
        this.SendGuildUpdate("mapUnlock", null);
        // Besides the update, posts a localized system message carrying the local player's screen
        // name.
        this.SendSystemMessage(JB.LocWithParams("chat_brag_portal_opened", Hash.Create("screenName", GameState.Authentication.ScreenName)));
    }

    public void SendGuildUpdate(string type, string updateParam)
    {
        // Every guild update and system message goes to the channel registered under the name
        // "Alliance" in the chat configuration.
        ServiceLocator.Chat.SendGuildUpdateToChannel(ServiceLocator.Chat.ChatConfiguration.ChannelByName["Alliance"], type, updateParam);
    }

    public void SendSystemMessage(string message)
    {
        ServiceLocator.Chat.SendSystemMessageToChannel(ServiceLocator.Chat.ChatConfiguration.ChannelByName["Alliance"], message);
    }

    /// <summary>
    /// Looks the id up in MemberById and returns "Unknown" when the id is missing or maps to null.
    /// getMemberRole scans Roster instead and returns "NONE".
    /// </summary>
    public string GetRankForPlayer(string userId)
    {
        string rank = "Unknown";

        if (MemberById.ContainsKey(userId))
        {
            GuildMember member = MemberById[userId];
            if (member != null)
            {
                rank = member.Role;
            }
        }

        return rank;
    }

    #endregion

    #region Parsing

    /// <summary>
    /// A scalar field is only overwritten when its key is present, except MOTD and Description,
    /// which fall back to empty strings. Wallet, Inventory, Counters, Tickers, LBCurrency, Roster,
    /// MemberById and ReceivedGuildRequests are always recreated, so any earlier contents are
    /// dropped on a reload.
    /// </summary>
    public void loadFromServerData(Dictionary<string, object> data, Dictionary<string, object> rawRosterData = null)
    {
        if (data.ContainsKey("Id")) { GuildId = data["Id"] as string; }
        if (data.ContainsKey("Name")) { GuildName = data["Name"] as string; }
        if (data.ContainsKey("MOTD")) { GuildMOTD = data["MOTD"] as string; } else { GuildMOTD = string.Empty; }
        if (data.ContainsKey("Description")) { Description = data["Description"] as string; } else { Description = string.Empty; }
        if (data.ContainsKey("JoinPolicy")) { Policy = data["JoinPolicy"] as string; }

        if (data.ContainsKey("HeraldShapeChoice")) { Herald = data["HeraldShapeChoice"] as string; }
        if (data.ContainsKey("HeraldColorChoice")) { HeraldColorChoice = data["HeraldColorChoice"] as string; }
        if (data.ContainsKey("HeraldForegoundColorChoice")) { HeraldForegroundColorChoice = data["HeraldForegoundColorChoice"] as string; }

        if (data.ContainsKey("MinTrophies")) { RequiredTrophies = Convert.ToInt32(data["MinTrophies"]); }

        if (data.ContainsKey("Level")) { Level = Convert.ToInt32(data["Level"]); }
        if (data.ContainsKey("TotalTrophies")) { TotalTrophies = Convert.ToInt32(data["TotalTrophies"]); }

        if (data.ContainsKey("ChatChannel")) { RealTimeChannel = data["ChatChannel"] as string; }
        if (data.ContainsKey("CreatedOn")) { CreatedOnDate = Convert.ToInt64(data["CreatedOn"]); }


        // When "Wallet" is absent the new wallet stays empty, and GetResourceValue then seeds each
        // value from the resource's initial value on first read.
        this.Wallet = new Wallet();
        if (data.ContainsKey("Wallet"))
        {
            this.Wallet.loadFromServerData(data.GetSubtree("Wallet"));
        }
        // Inventory is not read from the data. It starts empty and fills lazily in
        // GetResourceValue and _setResourceRaw.
        this.Inventory = new Inventory();

        this.Counters = new Dictionary<string, double>();
        Dictionary<string, object> counters = data.GetSubtree("Counters");
        if (counters != null)
        {
            foreach (KeyValuePair<string, object> kvp in counters)
            {
                this.Counters.Add(kvp.Key, Convert.ToDouble(kvp.Value));
            }
        }

        this.Tickers = new Dictionary<string, double>();
        this.LoadedOnDate = ServiceLocator.time.gameTime;

        this.Roster = new List<GuildMember>();
        this.MemberById = new Dictionary<string, GuildMember>();

        this.LBCurrency = new Dictionary<string, double>();

        if (data.ContainsKey("Roster"))
        {
            List<object> roster = data["Roster"] as List<object>;
            // Each entry is cast directly to a dictionary, so an entry of any other type throws
            // InvalidCastException.
            for (int i = 0; i < roster.Count; ++i)
            {
                Dictionary<string, object> member = (Dictionary<string, object>)roster[i];
                GuildMember gm = new GuildMember();
                gm.loadFromServerObject(member);

                this.Roster.Add(gm);
                // Compared with the authenticated platform id, so MyRole reflects only the local
                // player's entry.
                if (gm.UserId == GameState.Authentication.PlatformUserId)
                {
                    MyRole = gm.Role;
                }

                // Uses the indexer rather than Add. A duplicate UserId therefore appears twice in
                // Roster while MemberById keeps the later one.
                this.MemberById[gm.UserId] = gm;
            }
        }

        this.ReceivedGuildRequests = new List<GuildMember>();
        if (data.ContainsKey("PendingInvites"))
        {
            List<object> requests = data["PendingInvites"] as List<object>;
            // The typed foreach casts each element to a dictionary. Null elements pass the cast
            // and are skipped by the null check below.
            foreach (Dictionary<string, object> member in requests)
            {
                if (member != null)
                {
                    GuildMember gm = new GuildMember();
                    gm.loadFromServerObject(member);
                    this.ReceivedGuildRequests.Add(gm);
                }
            }
        }

        // rawRosterData is keyed by member id. Non-dictionary values and ids not already in the
        // roster are ignored. A match overwrites that member's LastSeen, Power and TrophyCount
        // through MergeSocial.
        if (rawRosterData != null)
        {
            foreach (KeyValuePair<string, object> kvp in rawRosterData)
            {
                Dictionary<string, object> socialData = kvp.Value as Dictionary<string, object>;
                if (socialData != null)
                {
                    string memberId = kvp.Key;
                    if (MemberById.ContainsKey(memberId))
                    {
                        PlayerSocial social = new PlayerSocial();
                        social.loadFromServerData(socialData);

                        MemberById[memberId].MergeSocial(social);
                    }
                }
            }
        }
    }

    public void liveUpdateMyPerformance(string resourceCurrency, double delta)
    {
        if (MemberById != null && MemberById.ContainsKey(GameState.Authentication.PlatformUserId))
        {
            GuildMember myPerformance = MemberById[GameState.Authentication.PlatformUserId];
        }
    }

    /// <summary>
    /// Adds each event by id with Dictionary.Add, which throws on an id already present. A value
    /// that is not a dictionary is stored as null.
    /// </summary>
    protected void initEvents(Dictionary<string, object> EventsInfo)
    {
        if (EventsInfo != null)
        {
            foreach (KeyValuePair<string, object> kvp in EventsInfo)
            {
                string EventId = kvp.Key;
                Dictionary<string, object> EventInfo = kvp.Value as Dictionary<string, object>;

                Events.Add(EventId, EventInfo);
            }
        }
    }

    /// <summary>
    /// Builds a new list on every access, leaves out SECRETMASTER members and orders the rest by
    /// TrophyCount, highest first.
    /// </summary>
    public List<GuildMember> SortedMembers
    {
        get
        {
            List<GuildMember> result = new List<GuildMember>();
            foreach (GuildMember member in Roster)
            {
                if (member.Role != Guild.RANK_SECRETMASTER)
                    result.Add(member);
            }
            result.Sort(this.SortMembersByTrophies);
            return result;
        }
    }

    /// <summary>
    /// Arguments are swapped so the order is descending. For a at 120 trophies and b at 300,
    /// 300.CompareTo(120) is positive, so a sorts after b. Because List.Sort is unstable, members
    /// with equal counts have no fixed order.
    /// </summary>
    public int SortMembersByTrophies(GuildMember a, GuildMember b)
    {
        if (a.UserId == b.UserId)
        {
            return 0;
        }
        return b.TrophyCount.CompareTo(a.TrophyCount);
    }

    #endregion

    #region Refresh

    /// <summary>
    /// On success OnGuildRefreshed installs a different Guild object as the player's guild. This
    /// instance is not updated in place.
    /// </summary>
    public void RefreshGuild()
    {
        GuildLoadTransaction trans = new GuildLoadTransaction(this.GuildId);
        trans.SuccessCallback = new TransactionSuccessHandler(this.OnGuildRefreshed);
        trans.queue();
    }

    public void OnGuildRefreshed(BaseTransaction transaction)
    {
        // When GuildLoaded is null nothing changes, and no failure path is handled here.
        GuildLoadTransaction loadTrans = transaction as GuildLoadTransaction;

        if (loadTrans.GuildLoaded != null)
        {
            // The guild service is told the state changed before GameState.Player.Guild is swapped
            // to the loaded object.
            ServiceLocator.Guilds.OnGuildStateUpdated();
            GameState.Player.Guild = loadTrans.GuildLoaded;
            // Stored in seconds: for example, 1500 ms gives 1.5.
            ServiceLocator.Guilds.MembersUpdateTimestamp = ServiceLocator.time.projectedServerTimeInMilliseconds / 1000d;
            ServiceLocator.LocalNotifManager.ScheduleAllNotifs();
        }
    }

    #endregion

    #region GUILD RESOURCES AND COUNTERS
    /// <summary>
    /// The capacity resource value, with any regen applied, truncated to int by the cast.
    /// </summary>
    public int GetCapacity()
    {
        return (int)this.GetResourceValue("e_resource_guild_capacity");
    }

    public double GetCounterValue(string name)
    {
        return GetCounterValue(name, 0);
    }

    /// <summary>
    /// Returns defaultValue when the counter is absent and does not create it.
    /// </summary>
    public double GetCounterValue(string name, double defaultValue)
    {
        double val = defaultValue;

        if (this.Counters.ContainsKey(name))
        {
            val = this.Counters[name];
        }

        return val;
    }

    public void SetCounterValue(string name, double counterVal)
    {
        this.Counters[name] = counterVal;
    }

    public void incrementCounter(string counterName)
    {
        incrementCounter(counterName, 1.0f);
    }

    /// <summary>
    /// A missing counter is first created at zero. amount may be negative, which lowers the
    /// counter.
    /// </summary>
    public void incrementCounter(string counterName, double amount)
    {
        if (!this.Counters.ContainsKey(counterName))
        {
            this.Counters[counterName] = 0.0f;
        }
        this.Counters[counterName] += amount;
    }
    #endregion

    #region ROSTER CONTROL

    /// <summary>
    /// Roster.Count includes SECRETMASTER members. For example, capacity 30 with 30 entries counts
    /// as full.
    /// </summary>
    public bool IsFull()
    {
        return (this.Roster.Count >= GetCapacity());
    }

    /// <summary>
    /// Changes every Roster entry with that id. Because MemberById holds the same objects, the
    /// change shows there as well.
    /// </summary>
    protected void setMemberRole(string playerId, string newRole)
    {
        foreach (GuildMember player in this.Roster)
        {
            if (player.UserId == playerId)
            {
                player.Role = newRole;
            }
        }
    }

    /// <summary>
    /// Returns the role of the last matching entry, or "NONE" when there is no match.
    /// </summary>
    public string getMemberRole(string playerId)
    {
        string _role = "NONE";

        foreach (GuildMember player in this.Roster)
        {
            if (player.UserId == playerId)
            {
                _role = (string)player.Role;
            }
        }
        return _role;
    }

    /// <summary>
    /// Returns the last matching member, or null.
    /// </summary>
    public GuildMember GetGuildMember(string playerId)
    {
        GuildMember mem = null;

        foreach (GuildMember player in this.Roster)
        {
            if (player.UserId == playerId)
            {
                mem = player;
            }
        }
        return mem;
    }

    /// <summary>
    /// Rebuilds both collections from Roster, so MemberById ends up holding exactly the remaining
    /// roster entries. An unknown id leaves the contents unchanged, but both containers are still
    /// replaced.
    /// </summary>
    public void removeMember(string playerId)
    {
        Dictionary<string, GuildMember> newTable = new Dictionary<string, GuildMember>();
        List<GuildMember> newRoster = new List<GuildMember>();

        foreach (GuildMember member in this.Roster)
        {
            if (member.UserId != playerId)
            {
                newRoster.Add(member);
                newTable[member.UserId] = member;
            }
        }

        this.MemberById = newTable;
        this.Roster = newRoster;
    }

    /// <summary>
    /// The new role is chosen from the role held before the response. MEMBER becomes OFFICER,
    /// OFFICER becomes MASTER, and anything else falls back to MEMBER. The chat message is sent
    /// only when Result is OK or ABDICATED.
    /// </summary>
    public void HandleGuildPromoteResponse(PromoteGuildMemberTransaction transaction)
    {
        // Nothing at all happens, not even the local role change, unless promoteMember stored a
        // callback first.
        if (this.m_GuildPromoteResponseHandler != null)
        {
            string currentRole = this.getMemberRole(transaction.Member.UserId);
            string newRole = "MEMBER";

            if (currentRole == "MEMBER")
            {
                newRole = Guild.RANK_OFFICER;
                if (transaction.Result == "OK" || transaction.Result == "ABDICATED")
                {
                    this.SendSystemMessage(JB.LocWithParams("guild_member_promoted_officer", Hash.Create("screenName", transaction.Member.ScreenName)));
                }
            }

            if (currentRole == RANK_OFFICER)
            {
                newRole = Guild.RANK_MASTER;
                if (transaction.Result == "OK" || transaction.Result == "ABDICATED")
                {
                    this.SendSystemMessage(JB.LocWithParams("guild_member_promoted_leader", Hash.Create("screenName", transaction.Member.ScreenName)));
                }
            }

            // On "OK" only the target's role changes. On "ABDICATED" the local player is set to
            // OFFICER and the target takes newRole. Any other result leaves roles as they were,
            // though the callback still receives the result.
            if (transaction.Result == "OK")
            {
                this.setMemberRole(transaction.Member.UserId, newRole);
                this.BroadcastUpdate();
            }
            else if (transaction.Result == "ABDICATED")
            {
                this.setMemberRole(GameState.Authentication.PlatformUserId, Guild.RANK_OFFICER);
                this.setMemberRole(transaction.Member.UserId, newRole);
                this.BroadcastUpdate();
            }

            // The callback always runs last, after the local roster and broadcast are already
            // updated.
            this.m_GuildPromoteResponseHandler(transaction.Member, transaction.Result);
        }
    }

    /// <summary>
    /// On "OK" the target's role becomes "MEMBER" whatever it was before. Other results only reach
    /// the callback.
    /// </summary>
    public void HandleGuildDemoteResponse(DemoteGuildMemberTransaction transaction)
    {
        if (this.m_GuildDemoteResponseHandler != null)
        {
            string currentRole = this.getMemberRole(transaction.Member.UserId);
            string newRole = "MEMBER";

            if (currentRole == RANK_OFFICER)
            {
                newRole = "MEMBER";
            }

            if (transaction.Result == "OK")
            {
                this.setMemberRole(transaction.Member.UserId, newRole);
                this.BroadcastUpdate();
            }

            this.m_GuildDemoteResponseHandler(transaction.Member, transaction.Result);
        }
    }

    /// <summary>
    /// On "OK" the member leaves both Roster and MemberById before the refresh broadcast.
    /// </summary>
    public void HandleGuildKickResponse(KickGuildMemberTransaction transaction)
    {
        if (this.m_GuildKickResponseHandler != null)
        {
            if (transaction.Result == "OK")
            {
                this.removeMember(transaction.Member.UserId);
                this.BroadcastUpdate();
            }

            this.m_GuildKickResponseHandler(transaction.Member, transaction.Result);
        }
    }

    /// <summary>
    /// Does nothing unless acceptInvite stored a callback.
    /// </summary>
    public void HandleGuildApprovalResponse(ApproveGuildInviteTransaction transaction)
    {
        if (this.m_GuildInviteResponseHandler != null)
        {
            // it's OK if the server has already accepted this for us
            // client data has errors/staleness sometimes, population drain messes with seniority ranking, etc
            if (transaction.Result == "OK" || transaction.Result == "AlreadyAccepted")
            {
                // The invite object itself becomes the roster entry and is shared by MemberById
                // and Roster.
                transaction.Invite.Role = "MEMBER"; // Player should be added as member rank by default

                if (transaction.Result == "OK")
                {
                    // The join message is posted only for a fresh "OK". The roster is still
                    // updated for "AlreadyAccepted".
                    this.SendSystemMessage(JB.LocWithParams("guild_member_added", Hash.Create("screenName", transaction.Invite.ScreenName)));
                }

                MemberById[transaction.Invite.UserId] = transaction.Invite;
                // Roster.Add does not check for an existing entry, so accepting a member already
                // listed adds a second copy, while MemberById keeps one.
                Roster.Add(transaction.Invite);
                this.removeInvite(transaction.Invite);

                this.BroadcastUpdate();
            }

            this.m_GuildInviteResponseHandler(transaction.Invite, transaction.Result);
        }
    }

    /// <summary>
    /// Matches by UserId rather than by reference, and assigns a new list, so anyone holding the
    /// old list does not see the change.
    /// </summary>
    public void removeInvite(GuildMember invite)
    {
        List<GuildMember> newInvites = new List<GuildMember>();

        foreach (GuildMember req in ReceivedGuildRequests)
        {
            if (req.UserId != invite.UserId)
            {
                newInvites.Add(req);
            }
        }

        this.ReceivedGuildRequests = newInvites;
    }

    public void Quit()
    {
        // The local guild is cleared before the leave request is queued, and nothing here waits
        // for the server's reply.
        GameState.Player.Guild = null;

        LeaveGuildTransaction leaveTrans = new LeaveGuildTransaction();
        leaveTrans.queue();
    }

    #endregion

    #region Guild Control

    public void promoteMember(GuildMember member, GuildActionResponseHandler callback)
    {
        // The callback must be stored before queuing, because HandleGuildPromoteResponse ignores a
        // response when the field is null. demoteMember, kickMember and acceptInvite follow the
        // same order.
        this.m_GuildPromoteResponseHandler = callback;

        PromoteGuildMemberTransaction trans = new PromoteGuildMemberTransaction(member);
        trans.queue();
    }

    public void demoteMember(GuildMember member, GuildActionResponseHandler callback)
    {
        this.m_GuildDemoteResponseHandler = callback;

        DemoteGuildMemberTransaction trans = new DemoteGuildMemberTransaction(member);
        trans.queue();
    }

    public void kickMember(GuildMember member, GuildActionResponseHandler callback)
    {
        this.m_GuildKickResponseHandler = callback;

        KickGuildMemberTransaction trans = new KickGuildMemberTransaction(member);
        trans.queue();
    }

    public void acceptInvite(GuildMember invite, GuildInviteResponseHandler callback)
    {
        this.m_GuildInviteResponseHandler = callback;

        ApproveGuildInviteTransaction trans = new ApproveGuildInviteTransaction(invite);
        trans.queue();
    }

    /// <summary>
    /// Removes the request locally and broadcasts right after queuing, without waiting for the
    /// server's response.
    /// </summary>
    public void declineInvite(GuildMember invite)
    {
        DeclineGuildInviteTransaction trans = new DeclineGuildInviteTransaction(invite);
        trans.queue();

        this.removeInvite(invite);
        this.BroadcastUpdate();
    }

    #endregion

    #region Guild Resources

    /// <summary>
    /// Reads the current value (with regen applied), adds amount, rounds, and clamps the result.
    /// The upper bound is the lower of MaxQuantity and the MaxQuantityResource value; the lower
    /// bound is the higher of MinQuantity and the MinQuantityResource value. For example, backing 7
    /// plus amount 5.4 rounds to 12, and with MaxQuantity 20 but a cap resource of 10 the stored
    /// value is 10. Unknown templates are ignored silently.
    /// </summary>
    public void GrantResource(string resourceName, double amount)
    {
        UnityEngine.GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(resourceName, false);

        if (template != null)
        {
            ResourceComponent rc = template.GetComponent<ResourceComponent>();

            if (rc != null)
            {
                double backing = this.GetResourceValue(resourceName);

                // Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
                double result = Math.Round(amount + backing);
                double max = rc.MaxQuantity;

                if (!String.IsNullOrEmpty(rc.MaxQuantityResource))
                {
                    double maxQuantityFromResource = this.GetResourceValue(rc.MaxQuantityResource);

                    if (maxQuantityFromResource < max)
                    {
                        max = maxQuantityFromResource;
                    }
                }

                double min = rc.MinQuantity;

                if (!System.String.IsNullOrEmpty(rc.MinQuantityResource))
                {
                    double minResource = this.GetResourceValue(rc.MinQuantityResource);
                    if (minResource > min)
                    {
                        min = minResource;
                    }
                }

                // The maximum is applied before the minimum, so when min exceeds max the minimum
                // wins.
                if (result > max)
                {
                    result = max;
                }

                if (result < min)
                {
                    result = min;
                }

                this._setResourceRaw(rc, result);
            }
        }
    }

    /// <summary>
    /// The key is the template id taken from the config's game object. A Storage value other than
    /// "wallet", "inventory" or "leaderboard" writes nothing.
    /// </summary>
    protected void _setResourceRaw(ResourceComponent config, double value)
    {
        if (config.Storage == "wallet")
        {
            this.Wallet.Values[config.gameObject.GetEntityTemplateId()] = value;
        }
        else if (config.Storage == "inventory")
        {

            if (this.Inventory.Values.ContainsKey(config.gameObject.GetEntityTemplateId()))
            {
                GameLog.info("Adding to Guild inventory: " + config.gameObject.GetEntityTemplateId());
                this.Inventory.Values[config.gameObject.GetEntityTemplateId()].Quantity = value;
            }
            else
            {
                GameLog.info("Adding to Guild inventory: " + config.gameObject.GetEntityTemplateId());
                InventoryItem newItem = new InventoryItem();
                newItem.Resource = config.gameObject.GetEntityTemplateId();
                newItem.Quantity = value;
                this.Inventory.Values[config.gameObject.GetEntityTemplateId()] = newItem;
            }
        }
        else if (config.Storage == "leaderboard")
        {
            this.LBCurrency[config.gameObject.GetEntityTemplateId()] = value;
        }
    }

    public double GetResourceValue(string name)
    {
        return GetResourceValue(name, true);
    }

    /// <summary>
    /// Reading has side effects. A missing wallet or inventory entry is created with the resource's
    /// initial value, and regen may write a new value and ticker. A missing leaderboard entry reads
    /// as 0 and is not stored. For an unknown storage type, a missing component or a missing
    /// template, a fatal log is written and 0 is returned.
    /// </summary>
    public double GetResourceValue(string name, bool checkRegen)
    {
        double result = 0;

        UnityEngine.GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(name, false);

        if (template != null)
        {
            ResourceComponent rc = template.GetComponent<ResourceComponent>();

            if (rc != null)
            {
                double val = 0;

                if (rc.Storage == "wallet")
                {
                    if (!this.Wallet.Values.ContainsKey(name))
                    {
                        this.Wallet.Values[name] = rc.getInitialValue();
                    }
                    val = this.Wallet.Values[name];
                }
                else if (rc.Storage == "inventory")
                {
                    val = 0;
                    if (this.Inventory.Values.ContainsKey(name))
                    {
                        val = this.Inventory.Values[name].Quantity;
                    }
                    else
                    {
                        InventoryItem newItem = new InventoryItem();
                        newItem.Resource = name;
                        newItem.Quantity = rc.getInitialValue();
                        this.Inventory.Values[name] = newItem;
                        val = this.Inventory.Values[name].Quantity;
                    }
                }
                else if (rc.Storage == "leaderboard")
                {
                    val = 0;
                    if (this.LBCurrency.ContainsKey(name))
                    {
                        val = this.LBCurrency[name];
                    }
                }
                else
                {
                    GameLog.fatal("Unknown storage value wallet value for " + name + " : " + rc.Storage);
                }

                if (rc.Regen)
                {
                    // val is truncated before the regen check, so a stored 3.7 is checked as 3.
                    // The whole units granted are then added to the untruncated val.
                    val += this.CheckEnergyTick(Convert.ToInt32(val), rc);
                }
                result = val;
            }
            else
            {
                GameLog.fatal(name + " had no resource configuration to check");
            }
        }
        else
        {
            GameLog.fatal("Couldn't find a resource identified by " + name);
        }

        return result;
    }

    /// <summary>
    /// Returns -1 when the template or its ResourceComponent cannot be found.
    /// </summary>
    public int GetMaxValue(string name)
    {
        int result = -1;

        UnityEngine.GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(name, false);

        if (template != null)
        {
            ResourceComponent rc = template.GetComponent<ResourceComponent>();

            if (rc != null)
            {
                result = this.GetMaxValue(rc);
            }
        }

        return result;
    }

    /// <summary>
    /// Takes MaxQuantity, lowered to the MaxQuantityResource value when that is smaller.
    /// Non-integer resource values are converted to int by Convert.ToInt32, which rounds to the
    /// nearest integer, halves to even.
    /// </summary>
    public int GetMaxValue(ResourceComponent rc)
    {
        int result = -1;
        result = rc.MaxQuantity;

        if (!String.IsNullOrEmpty(rc.MaxQuantityResource))
        {
            int maxFromRes = Convert.ToInt32(this.GetResourceValue(rc.MaxQuantityResource, true));
            if (maxFromRes < result)
            {
                result = maxFromRes;
            }
        }

        return result;
    }

    /// <summary>
    /// Grants one unit per full regen period that has elapsed since the ticker, stopping at the
    /// cap. Example: regenRate 60000, ticker 0, now 200000, current 5, cap 10. Checks at 60000,
    /// 120000 and 180000 pass, so 3 units are added and the ticker moves to 180000, keeping the
    /// 20000 remainder. With current 9 instead, the cap stops the loop after 1 unit, and the ticker
    /// jumps to now, dropping the leftover time.
    /// </summary>
    protected int CheckEnergyTick(int currentValue, ResourceComponent rc)
    {
        double now = ServiceLocator.time.gameTime;
        int maxEnergy = this.GetMaxValue(rc);

        // A RegenUpTo of -1 means the normal maximum applies. Any other value replaces that
        // maximum as the regen ceiling.
        if (rc.RegenUpTo != -1)
        {
            maxEnergy = rc.RegenUpTo;
        }

        // At or above the ceiling nothing is granted and the ticker is left untouched.
        if (currentValue >= maxEnergy)
        {
            return 0;
        }

        int regenRate = this.GetEffectiveRegenRate(rc);

        // On the first read after a load the ticker starts at now, so nothing is granted on that
        // read.
        if (!this.Tickers.ContainsKey(rc.gameObject.GetEntityTemplateId()))
        {
            this.Tickers[rc.gameObject.GetEntityTemplateId()] = now;
        }

        int addedEnergy = 0;
        double lastCheckTime = this.Tickers[rc.gameObject.GetEntityTemplateId()];
        double newTimeCheck = lastCheckTime;

        // The comparison is strict: a period counts only once its end is strictly before now.
        if (lastCheckTime + regenRate < now)
        {
            //If we should give energy then figure out how much energy we should give and then pass that data
            while (newTimeCheck + regenRate < now)
            {
                addedEnergy++;
                newTimeCheck += regenRate;

                if (addedEnergy + currentValue >= maxEnergy)
                {
                    break;
                }
            }
        }

        if (addedEnergy > 0)
        {
            if (now > newTimeCheck && now - newTimeCheck > regenRate)
            {
                this.Tickers[rc.gameObject.GetEntityTemplateId()] = now;
            }
            else
            {
                this.Tickers[rc.gameObject.GetEntityTemplateId()] = newTimeCheck;
            }

            // The new total is written here, and the caller also adds the returned amount to the
            // value it returns.
            this._setResourceRaw(rc, addedEnergy + currentValue);
        }

        return addedEnergy;
    }

    /// <summary>
    /// Returns -1 when the template or component is missing. The component overload returns -1000
    /// for a resource that does not regen.
    /// </summary>
    public int GetEffectiveRegenRate(string name)
    {
        int result = -1;

        UnityEngine.GameObject template = ServiceLocator.EntityTemplates.getEntityTemplateByName(name, false);

        if (template != null)
        {
            ResourceComponent rc = template.GetComponent<ResourceComponent>();

            if (rc != null)
            {
                result = this.GetEffectiveRegenRate(rc);
            }
            else
            {
                GameLog.warn(name + " wasn't a resource");
            }
        }
        else
        {
            GameLog.warn(name + " - couldn't find an ET by this name");
        }

        return result;
    }

    /// <summary>
    /// Subtracts the current value of the RegenDurationEntityTemplate resource from the base
    /// seconds, clamps the result between RegenDurationSecondsMin and RegenDurationSecondsMax, and
    /// converts to milliseconds. For example, base 300 minus 50 with a minimum of 120 gives 250,
    /// returned as 250000.
    /// </summary>
    public int GetEffectiveRegenRate(ResourceComponent ro)
    {
        int time = -1;

        if (ro.Regen)
        {
            time = ro.RegenDurationSecondsBase;

            if (ro.RegenDurationEntityTemplate != null)
            {

                UnityEngine.GameObject obj = ro.RegenDurationEntityTemplate;

                if (obj != null)
                {
                    double val = this.GetResourceValue(obj.GetEntityTemplateId());
                    time -= Convert.ToInt32(val);
                }
            }

            if (time < ro.RegenDurationSecondsMin)
            {
                time = ro.RegenDurationSecondsMin;
            }

            if (time > ro.RegenDurationSecondsMax)
            {
                time = ro.RegenDurationSecondsMax;
            }
        }
        else
        {
            GameLog.warn("Resource " + ro.gameObject.GetEntityTemplateId() + " doesn't regen");
        }
        return time * 1000;
    }

    /// <summary>
    /// Only the "leaderboardCurrencies" section is applied. Other keys in the update are ignored.
    /// </summary>
    public void ProcessServerUpdates(Dictionary<string, object> guildUpdates)
    {
        if (guildUpdates != null)
        {
            if (guildUpdates.ContainsKey("leaderboardCurrencies"))
            {
                ProcessLeaderboardCurrencyUpdates(guildUpdates.GetSubtree("leaderboardCurrencies"));
            }
        }
    }

    /// <summary>
    /// Each value is an absolute amount that replaces the stored one, not a delta. Empty keys are
    /// skipped.
    /// </summary>
    public void ProcessLeaderboardCurrencyUpdates(Dictionary<string, object> leaderboardCurrencyUpdates)
    {
        if (leaderboardCurrencyUpdates != null)
        {
            foreach (KeyValuePair<string, object> kvp in leaderboardCurrencyUpdates)
            {
                string templateId = kvp.Key;
                if (!String.IsNullOrEmpty(templateId))
                {
                    double amount = Convert.ToDouble(kvp.Value);
                    double oldAmount = 0;

                    if (this.LBCurrency.ContainsKey(templateId))
                    {
                        oldAmount = this.LBCurrency[templateId];
                    }
                    this.LBCurrency[templateId] = amount;
                }
            }
        }
    }
    #endregion
}



/// <summary>
/// Summary of a guild as listed elsewhere. It reads a different key set than Guild, including
/// MaxCapacity, NumberOfMembers, LeaderName and Deleted, and stores TotalTrophies as TotalHonor.
/// </summary>
[Serializable]
public class GuildDigest
{
    public string GuildId;
    public string GuildName;
    public string Description;
    public string Herald;
    public string HeraldColorChoice;
    public string HeraldForegroundColorChoice;
    public int Level;
    public int Capacity;
    public int MemberCount;
    public string Policy;
    public string LeaderName;
    public bool Deleted;
    public int TotalHonor;
    public int MinTrophies;

    public GuildDigest()
    {
    }

    public bool IsPlayerGuild
    {
        get { return GameState.Player != null && GameState.Player.Guild != null && GameState.Player.Guild.GuildId == this.GuildId; }
    }

    /// <summary>
    /// Full when MemberCount has reached Capacity: for example, 30 of 30.
    /// </summary>
    public bool IsFull
    {
        get { return this.Capacity <= this.MemberCount; }
    }

    /// <summary>
    /// Only keys that are present are assigned, so reusing one digest for new data keeps old values
    /// for any missing keys.
    /// </summary>
    public void loadFromServerData(Dictionary<string, object> data)
    {
        if (data.ContainsKey("Id")) { this.GuildId = data["Id"] as string; }
        if (data.ContainsKey("Name")) { this.GuildName = data["Name"] as string; }
        if (data.ContainsKey("Description")) { this.Description = data["Description"] as string; }
        if (data.ContainsKey("HeraldShapeChoice")) { this.Herald = data["HeraldShapeChoice"] as string; }
        if (data.ContainsKey("HeraldColorChoice")) { this.HeraldColorChoice = data["HeraldColorChoice"] as string; }
        if (data.ContainsKey("HeraldForegoundColorChoice")) { this.HeraldForegroundColorChoice = data["HeraldForegoundColorChoice"] as string; }

        if (data.ContainsKey("Level")) { this.Level = Convert.ToInt32(data["Level"]); }
        if (data.ContainsKey("MaxCapacity")) { this.Capacity = Convert.ToInt32(data["MaxCapacity"]); }
        if (data.ContainsKey("MinTrophies")) { this.MinTrophies = Convert.ToInt32(data["MinTrophies"]); }
        if (data.ContainsKey("NumberOfMembers")) { this.MemberCount = Convert.ToInt32(data["NumberOfMembers"]); }
        if (data.ContainsKey("LeaderName")) { this.LeaderName = data["LeaderName"] as string; }
        if (data.ContainsKey("JoinPolicy")) { this.Policy = data["JoinPolicy"] as string; }
        if (data.ContainsKey("Deleted")) { this.Deleted = Convert.ToBoolean(data["Deleted"]); }
        if (data.ContainsKey("TotalTrophies")) { this.TotalHonor = Convert.ToInt32(data["TotalTrophies"]); }
        if (data.ContainsKey("MinTrophies")) { this.MinTrophies = Convert.ToInt32(data["MinTrophies"]); }
    }

}

/// <summary>
/// Holds just the invited user's id.
/// </summary>
[Serializable]
public class GuildInvite
{
    public string UserId;

    public GuildInvite()
    {
    }

    public void loadFromServerObject(Dictionary<string, object> data)
    {
        // Reads the lowercase "id" key and gives null when it is absent.
        UserId = data.SafeGetString("id", null);
    }
}

/// <summary>
/// Record used for roster entries, pending join requests and accepted invites. The guild fields are
/// filled only when the data carries them.
/// </summary>
[Serializable]
public class GuildMember
{

    public string UserId;
    public string Role;
    public long JoinDate; //NetDate
    public long LastSeen; //NetDate
    public int Power;
    public int TrophyCount;
    public string ScreenName;
    public int PlayerLevel;

    public string GuildId;
    public string GuildName;
    public string GuildHerald;
    public string GuildHeraldBackgroundColor;
    public string GuildHeraldForegroundColor;

    public GuildMember()
    {
    }

    /// <summary>
    /// Only keys that are present are assigned. The id comes from "PlayerId" and the screen name
    /// from "PlayerScreenName".
    /// </summary>
    public void loadFromServerObject(Dictionary<string, object> data)
    {
        if (data.ContainsKey("PlayerId")) { this.UserId = data["PlayerId"] as string; }
        if (data.ContainsKey("Role")) { this.Role = data["Role"] as string; }
        if (data.ContainsKey("PlayerScreenName")) { this.ScreenName = data["PlayerScreenName"] as string; }
        if (data.ContainsKey("JoinedOn")) { this.JoinDate = Convert.ToInt64(data["JoinedOn"]); }
        if (data.ContainsKey("LastSeen")) { this.LastSeen = Convert.ToInt64(data["LastSeen"]); }
        if (data.ContainsKey("Power")) { this.Power = Convert.ToInt32(data["Power"]); }
        if (data.ContainsKey("TrophyCount")) { this.TrophyCount = Convert.ToInt32(data["TrophyCount"]); }
        if (data.ContainsKey("PlayerLevel")) { this.PlayerLevel = Convert.ToInt32(data["PlayerLevel"]); }

        if (data.ContainsKey("GuildId")) { this.GuildId = data["GuildId"] as string; }
        if (data.ContainsKey("GuildName")) { this.GuildName = data["GuildName"] as string; }
        if (data.ContainsKey("HeraldShapeChoice")) { this.GuildHerald = data["HeraldShapeChoice"] as string; }
        if (data.ContainsKey("HeraldColorChoice")) { this.GuildHeraldBackgroundColor = data["HeraldColorChoice"] as string; }
        if (data.ContainsKey("HeraldForegoundColorChoice")) { this.GuildHeraldForegroundColor = data["HeraldForegoundColorChoice"] as string; }
    }

    /// <summary>
    /// Overwrites LastSeen, Power and TrophyCount with explicit casts of the social values. This
    /// changes the order SortedMembers produces.
    /// </summary>
    public void MergeSocial(PlayerSocial social)
    {
        LastSeen = (long)social.LastLoginDate;
        Power = (int)social.Power;
        TrophyCount = (int)social.Trophies;        
    }

    /// <summary>
    /// Maps each known role string to a display label, and returns an empty string for any other
    /// role or for null.
    /// </summary>
    public string RoleFriendlyName
    {
        get {
            if (Role == "MASTER")
            {
                return "Leader";
            }

            if (Role == "OFFICER")
            {
                return "Officer";
            }

            if (Role == "MEMBER")
            {
                return "Member";
            }

            if (Role == "SECRETMASTER")
            {
                return "SecretLeader";
            }

            return string.Empty;
        }
    }
}
