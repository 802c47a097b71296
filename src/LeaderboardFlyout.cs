/*
 * Fills a player-detail popup from a PlayerSocial record and the rank it was opened with, then
 * tells the UI manager the popup is ready. Setup has to run first, because OnViewBase reuses the
 * stored rank and record to queue a view-base transaction right after queuing a scene change.
 */
using System;
using UnityEngine;

public class LeaderboardFlyout : PopupBehavior
{
    public UILabel PlayerName;
    public GameObject GuildBannerRoot;
    public UILabel AllianceLabel;
    public UILabel LevelLabel;
    public UILabel PowerLabel;
    public UILabel HonorLabel;
    public UILabel LastSeenLabel;

    protected int Rank;
    protected PlayerSocial Data;

    public void Setup(int rank, PlayerSocial data)
    {
        Rank = rank;
        Data = data;

        PlayerName.text = data.ScreenName;

        LevelLabel.text = JB.LocWithParams("level_label", Hash.Create(new object[] { "level", data.Level.ToString("N0") }));
        PowerLabel.text = JB.LocWithParams("power_label", Hash.Create(new object[] { "power", data.Power.ToString("N0") }));
        HonorLabel.text = JB.LocWithParams("honor_label", Hash.Create(new object[] { "honor", data.Trophies.ToString("N0") }));

        // The later of the last login and logout values is shown, and multiplying by 1000 gives
        // the milliseconds FormatActiveTime is passed. For example, 12.5 becomes 12500.
        double lastLoginTime = Math.Max(data.LastLoginDate, data.LastLogoutDate);
        LastSeenLabel.text = JB.LocWithParams("last_seen_label", Hash.Create(new object[] { "ago", Util.FormatActiveTime((long)(lastLoginTime * 1000)) }));

        if (!string.IsNullOrEmpty(data.GuildId))
        {
            // If the viewed player is in the local player's guild, the sigil is drawn from the
            // local guild object; otherwise it is drawn from the social record. A player with no
            // guild id leaves the banner and the guild label untouched.
            if (GameState.Player.Guild != null && GameState.Player.Guild.GuildId == data.GuildId)
            {
                GuildSigil.Render(GuildBannerRoot, GameState.Player.Guild);
                AllianceLabel.gameObject.SetActive(true);
                AllianceLabel.text = data.GuildName;
            }
            else
            {
                GuildSigil.Render(GuildBannerRoot, data);
                AllianceLabel.gameObject.SetActive(true);
                AllianceLabel.text = data.GuildName;
            }
        }

        ServiceLocator.UIManager.OnPopupReady(this);
    }

    public void OnViewBase()
    {
        ServiceLocator.UIManager.QueueSceneChange();

        ViewUserTransaction xact = new ViewUserTransaction(Data.PlayerId, Rank);
        xact.queue();
    }
}
