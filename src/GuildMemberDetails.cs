/*
 * Shows one player's profile in a popup. The data comes either from a roster GuildMember through
 * Setup or from a chat sender's metadata through RenderFromChatMessage. Promote, demote and kick
 * follow the same path: button, timed confirm, waiting screen, a call on the guild model, then a
 * response handler that branches on a result string. A successful action marks the roster dirty
 * and invokes OnActionTaken so the opener can refresh. The view-base action uses the chat sender
 * when ChatItem is set and Member otherwise.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GuildMemberDetails : PopupBehavior
{
    public UILabel PlayerName;
    public UILabel PlayerRole;
    public UISprite PlayerRoleIcon;
    public UILabel LevelLabel;
    public UILabel PowerLabel;
    public UILabel HonorLabel;
    public UILabel LastSeenLabel;
    public GameObject PromoteButtonGO;
    public GameObject DemoteButtonGO;
    public GameObject KickOutButtonGO;
    public GameObject ViewBaseGO;
    public GameObject LastSeenGO;
    public GameObject RoleGO;
    /// <summary>
    /// The player being shown. When the popup is opened from chat, this is the roster entry matched
    /// by sender id, or null if none matches.
    /// </summary>
    public GuildMember Member;
    /// <summary>
    /// Optional callback, invoked after each successful promote, demote or kick.
    /// </summary>
    public Callback OnActionTaken;
    /// <summary>
    /// Together with the viewer's role, decides in RenderPopup whether the action buttons may
    /// appear.
    /// </summary>
    protected bool IsMyGuild;
    /// <summary>
    /// Set only by RenderFromChatMessage. OnViewBaseClicked prefers it over Member.
    /// </summary>
    protected ChatMessage ChatItem;
    
    public void Setup (GuildMember member, bool isMyGuild, Callback onActionTaken)
    {
        // The callback, member and flag are stored before RenderPopup reads them. The slide-in
        // sound here is paired with the slide-out in Close.
        OnActionTaken = onActionTaken;
        Member = member;
        IsMyGuild = isMyGuild;
        RenderPopup();
        ServiceLocator.SoundManager.SlideIn();
        ServiceLocator.UIManager.OnPopupReady(this);
    }
    
    public void RenderPopup ()
    {
        // All three action buttons are first hidden and then re-enabled only by the role checks at
        // the end, so re-rendering after a role change refreshes them.
        PlayerName.text = Member.ScreenName;
        PowerLabel.text = JB.LocWithParams("power_label",
                                           Hash.Create(
                                              "power", Member.Power.ToString("N0")));
        LevelLabel.text = JB.LocWithParams("level_label",
                                          Hash.Create(
                                             "level", Member.PlayerLevel.ToString("N0")));
        HonorLabel.text = JB.LocWithParams("honor_label",
                                           Hash.Create(
                                              "honor", Member.TrophyCount.ToString("N0")));
        // Member.LastSeen is multiplied by 1000 before being passed to Util.FormatActiveTime.
        LastSeenLabel.text = JB.LocWithParams("last_seen_label",
                                              Hash.Create(
                                                 "ago", Util.FormatActiveTime(Member.LastSeen * 1000)));
        PlayerRole.text = JB.Loc("guild_role_" + Member.Role);
        PromoteButtonGO.SetActive(false);
        DemoteButtonGO.SetActive(false);
        KickOutButtonGO.SetActive(false);
        PlayerRoleIcon.spriteName = ServiceLocator.Guilds.GetSpriteForRole(Member.Role);
        // When viewing oneself, the view-base button is hidden and last-seen is recomputed from
        // the current game time instead of the roster value.
        if (Member.UserId == GameState.Authentication.PlatformUserId)
        {
            ViewBaseGO.SetActive(false);
            LastSeenLabel.text = JB.LocWithParams("last_seen_label", Hash.Create("ago", Util.FormatActiveTime((long)ServiceLocator.time.gameTime)));
        }

        // The viewer must be in this guild, must not be viewing themself and must not be a plain
        // member. Against a MEMBER target, the viewer gets promote and kick. Against an OFFICER
        // target, only a viewer who is not an officer gets promote, demote and kick. A MASTER
        // target never gets buttons.
        if (IsMyGuild && Member.UserId != GameState.Authentication.PlatformUserId && GameState.Player.Guild.MyRole != "MEMBER")
        {
            if (Member.Role == "MEMBER")
            {
                KickOutButtonGO.SetActive(true);
                PromoteButtonGO.SetActive(true);
            }
            else if ((Member.Role == "OFFICER") && (GameState.Player.Guild.MyRole != "OFFICER"))
            {
                KickOutButtonGO.SetActive(true);
                PromoteButtonGO.SetActive(true);
                DemoteButtonGO.SetActive(true);
            }
        }
    }
    
    public override void Close()
    {
        ServiceLocator.SoundManager.SlideOut();
        base.Close();
    }
    
    public void RenderFromChatMessage (ChatMessage chatItem)
    {
        // The action buttons are hidden here, and nothing on this path shows them again, whatever
        // the guild.
        PromoteButtonGO.SetActive(false);
        DemoteButtonGO.SetActive(false);
        KickOutButtonGO.SetActive(false);
        
        ChatItem = chatItem;
        
        Dictionary<string, string> md = chatItem.UserMetaData;
        PlayerName.text = ChatItem.SenderScreenName;
        
        IsMyGuild = false;
        if (ChatItem.SenderUserId == GameState.Authentication.PlatformUserId)
        {
            ViewBaseGO.SetActive(false);
        }
        else
        {
            ViewBaseGO.SetActive(true);
        }
        // IsMyGuild is true only when the player has a guild and the metadata's GuildId equals
        // that guild's id.
        if (GameState.Player.Guild != null &&
            md.ContainsKey("GuildId") && 
            GameState.Player.Guild.GuildId == md["GuildId"])
        {
            IsMyGuild = true;
        }
        
        // A missing Power or Level shows 0. Any value that is present must parse as an integer for
        // Convert.ToInt32.
        int power = 0;
        if (md.ContainsKey("Power"))
        {
            power = Convert.ToInt32(md["Power"]);
        }
        PowerLabel.text = JB.LocWithParams("power_label",
                                           Hash.Create(
                                              "power", power.ToString("N0")));
        
        int plevel = 0;
        if (md.ContainsKey("Level"))
        {
            plevel = Convert.ToInt32(md["Level"]);
        }
        LevelLabel.text = JB.LocWithParams("level_label",
                                          Hash.Create(
                                             "level", plevel.ToString("N0")));
        
        int trophies = -1;
        if (md.ContainsKey("Trophies"))
        {
            trophies = Convert.ToInt32(md["Trophies"]);
        }
        HonorLabel.text = JB.LocWithParams("honor_label",
                                           Hash.Create(
                                              "honor", trophies.ToString("N0")));
        
        if (IsMyGuild)
        {
            // Role and last-seen come from the local roster; if the sender is not in it, both
            // are hidden.
            Member = GameState.Player.Guild.GetGuildMember(ChatItem.SenderUserId);
            if (Member == null)
            {
                LastSeenGO.SetActive(false);
                RoleGO.SetActive(false);
                return;
            }
            LastSeenGO.SetActive(true);
            RoleGO.SetActive(true);
            LastSeenLabel.text = JB.LocWithParams("last_seen_label",
                                                  Hash.Create(
                                                     "ago", Util.FormatActiveTime(Member.LastSeen * 1000)));
            PlayerRole.text = JB.Loc("guild_role_" + Member.Role);
            
            PlayerRoleIcon.spriteName = ServiceLocator.Guilds.GetSpriteForRole(Member.Role);
        }
        else
        {
            // For senders outside the player's guild, the last-seen and role rows are hidden.
            LastSeenGO.SetActive(false);
            RoleGO.SetActive(false);
        }
    }
    
    public void OnViewBaseClicked ()
    {
        // Queues a scene change, then requests the other player's base. A chat-opened popup uses
        // the sender id, and a roster-opened one uses Member.
        ServiceLocator.UIManager.QueueSceneChange();
        if (ChatItem != null)
        {
            ViewUserTransaction trans3 = new ViewUserTransaction(ChatItem.SenderUserId);
            trans3.queue();
        }
        else
        {
            ViewUserTransaction trans3 = new ViewUserTransaction(Member.UserId);
            trans3.queue();
        }
    }
    
    public void OnPromoteClicked ()
    {
        // Promoting an OFFICER hands over mastery, so it uses the abdicate wording and a longer
        // timed confirm (10 versus 3). A MEMBER is promoted to OFFICER.
        if (Member.Role == "OFFICER")
        {
            string title = JB.LocWithParams("guild_abdicate_title",
                                            Hash.Create(
                                               "screenName", Member.ScreenName));
            string newRole = JB.Loc("guild_role_MASTER");
            string message = JB.LocWithParams("guild_abdicate_body",
                                              Hash.Create(
                                                 "screenName", Member.ScreenName,
                                                 "newRole", newRole));
            ServiceLocator.UIManager.TimedConfirm(title, message, "cancel", "abdicate", 10, OnPromoteConfirmed);
        }
        else
        {
            string title = JB.LocWithParams("guild_promote_title",
                                            Hash.Create(
                                               "screenName", Member.ScreenName));
            string newRole = JB.Loc("guild_role_OFFICER");
            string message = JB.LocWithParams("guild_promote_body",
                                              Hash.Create(
                                                 "screenName", Member.ScreenName,
                                                 "newRole", newRole));
            ServiceLocator.UIManager.TimedConfirm(title, message, "cancel", "promote", 3, OnPromoteConfirmed);
        }
    }
    
    public void OnPromoteConfirmed ()
    {
        // The waiting screen opens before the request, and each response handler closes it before
        // acting on the result.
        WaitingScreen.OpenScreen(JB.Loc("loading"));
        GameState.Player.Guild.promoteMember (Member, OnPromotionResponse);
    }
    
    public void OnPromotionResponse (GuildMember member, string result)
    {
        WaitingScreen.CloseScreen(() =>
        {
            // OK means a normal promotion and ABDICATED means mastery was handed over. Any other
            // result is appended to guild_promote_failed_reason_ to choose the error text.
            if (result == "OK")
            {
                ServiceLocator.Stats.Count("guild", "member", "promoted");
                ServiceLocator.UIManager.ShowFlyupText(JB.LocWithParams("guild_promote_complete",
                                                                        Hash.Create(
                                                                            "screenName", member.ScreenName)),
                                                       FlyupTextBehavior.DEFAULT, "FlyupText");
                // Marking the roster dirty makes the manage tab rebuild the next time it becomes
                // visible.
                ServiceLocator.Guilds.RosterDirty = true;
                if (OnActionTaken != null)
                {
                    OnActionTaken();
                }
                // Re-renders in place from Member, so the popup stays open with refreshed labels
                // and buttons.
                RenderPopup();
            }
            else if (result == "ABDICATED")
            {
                ServiceLocator.Stats.Count("guild", "member", "abdicated");
                ServiceLocator.UIManager.ShowFlyupText(JB.LocWithParams("guild_abdicate_complete",
                                                                        Hash.Create(
                                                                            "screenName", member.ScreenName,
                                                                            "guildName", GameState.Player.Guild.GuildName)),
                                                       FlyupTextBehavior.DEFAULT, "FlyupText");
                // The viewer is set to OFFICER locally, so the RenderPopup below applies officer
                // rules when choosing buttons.
                GameState.Player.Guild.MyRole = "OFFICER";
                ServiceLocator.Guilds.RosterDirty = true;
                if (OnActionTaken != null)
                {
                    OnActionTaken();
                }
                RenderPopup();
            }
            else
            {
                ServiceLocator.UIManager.ShowFlyupText(JB.Loc("guild_promote_failed_reason_" + result),
                                                       FlyupTextBehavior.ERROR, "FlyupText");
            }
        });
    }
    
    public void OnDemoteClicked ()
    {
        string title = JB.LocWithParams("guild_demote_title",
                                        Hash.Create(
                                           "screenName", Member.ScreenName));
        // Demotion always targets the MEMBER role, with a timed confirm of 3.
        string newRole = JB.Loc("guild_role_MEMBER");
        string message = JB.LocWithParams("guild_demote_body",
                                          Hash.Create(
                                             "screenName", Member.ScreenName,
                                             "newRole", newRole));
        ServiceLocator.UIManager.TimedConfirm(title, message, "cancel", "demote", 3, OnDemoteConfirmed);
    }
    
    public void OnDemoteConfirmed ()
    {
        WaitingScreen.OpenScreen(JB.Loc("loading"));
        GameState.Player.Guild.demoteMember (Member, OnDemotionResponse);
    }
    
    public void OnDemotionResponse (GuildMember member, string result)
    {
        WaitingScreen.CloseScreen(() =>
        {
            // On success the roster is marked dirty, the opener is notified and the popup
            // re-renders. Any other result picks its error text by appending the result to
            // guild_demote_failed_reason_.
            if (result == "OK")
            {
                ServiceLocator.Stats.Count("guild", "member", "demoted");
                ServiceLocator.UIManager.ShowFlyupText(JB.LocWithParams("guild_demote_complete",
                                                                        Hash.Create(
                                                                            "screenName", member.ScreenName)),
                                                       FlyupTextBehavior.DEFAULT, "FlyupText");
                ServiceLocator.Guilds.RosterDirty = true;
                if (OnActionTaken != null)
                {
                    OnActionTaken();
                }
                RenderPopup();
            }
            else
            {
                ServiceLocator.UIManager.ShowFlyupText(JB.Loc("guild_demote_failed_reason_" + result),
                                                       FlyupTextBehavior.ERROR, "FlyupText");
            }
        });
    }
    
    public void OnKickConfirmed ()
    {
        WaitingScreen.OpenScreen(JB.Loc("loading"));
        GameState.Player.Guild.kickMember (Member, OnKickResponse);
    }
    
    public void OnKickResponse (GuildMember member, string result)
    {
        WaitingScreen.CloseScreen(() =>
        {
            // On success the roster is marked dirty and the opener is notified. Unlike promote and
            // demote, a successful kick closes the popup instead of re-rendering it.
            if (result == "OK")
            {
                ServiceLocator.Stats.Count("guild", "member", "kicked");
                ServiceLocator.UIManager.ShowFlyupText(JB.LocWithParams("guild_kick_complete",
                                                                        Hash.Create(
                                                                            "screenName", member.ScreenName)),
                                                       FlyupTextBehavior.DEFAULT, "FlyupText");
                ServiceLocator.Guilds.RosterDirty = true;
                if (OnActionTaken != null)
                {
                    OnActionTaken();
                }
                Close();
            }
            else
            {
                ServiceLocator.UIManager.ShowFlyupText(JB.Loc("guild_kick_failed_reason_" + result),
                                                       FlyupTextBehavior.ERROR, "FlyupText");
            }
        });
    }
    
    public void OnKickClicked ()
    {
        // Kicking goes through the same timed confirm of 3 as promotion and demotion, then runs
        // OnKickConfirmed.
        string title = JB.LocWithParams("guild_kick_title",
                                        Hash.Create(
                                           "screenName", Member.ScreenName));
        string message = JB.LocWithParams("guild_kick_body",
                                          Hash.Create(
                                             "screenName", Member.ScreenName));
        ServiceLocator.UIManager.TimedConfirm(title, message, "cancel", "kick", 3, OnKickConfirmed);
    }
}
