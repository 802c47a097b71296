/*
 * Fills one row of the player leaderboard from a PlayerSocial record and its zero-based rank, and
 * opens a detail flyout when someone else's row is tapped. Setup stores the record, the one-based
 * rank and whether the row belongs to the local player, and OnEntryClick passes the rank and
 * record to LeaderboardFlyout.
 */
using UnityEngine;

public class PvpLeaderboardEntry : MonoBehaviour
{
    public GameObject GoldBanner;
    public GameObject SilverBanner;
    public GameObject BronzeBanner;
    public GameObject YouBanner;

    protected bool IsSelf;
    protected string PlayerId;
    protected int Rank;

    public GameObject GuildBannerRoot;
    public UILabel PlayerGuildName;
    public UILabel PlayerName;
    public UILabel PlayerRank;
    public UILabel PowerLabel;
    public UILabel AttacksLabel;
    public UILabel DefensesLabel;
    public UILabel TrophyLabel;

    protected PlayerSocial Data;

    /// <summary>
    /// Y positions for the power label: -26 leaves room for the guild name line, and -10 is used
    /// when there is none.
    /// </summary>
    public float PowerPositionWithNoGuild = -10;
    public float PowerPositionWithGuild = -26;

    public void Setup(int rank, PlayerSocial data)
    {
        Data = data;
        PlayerName.text = data.ScreenName;
        // The rank arrives zero-based, so row 0 shows "1" and stores 1, which is the rank the
        // flyout later receives.
        PlayerRank.text = (rank + 1).ToString("N0");
        Rank = rank + 1;

        // A match with the platform user id marks the local player's own row: it shows the You
        // banner and a yellow name, and tapping it opens nothing.
        if (data.PlayerId == GameState.Authentication.PlatformUserId)
        {
            YouBanner.SetActive(true);
            PlayerName.color = Color.yellow;
            IsSelf = true;
        }
        else
        {
            IsSelf = false;
        }
        PlayerId = data.PlayerId;

        // Ranks 0, 1 and 2 get the gold, silver and bronze banners; from rank 3 on, no medal shows
        // and the rank label turns white.
        GoldBanner.SetActive(false);
        SilverBanner.SetActive(false);
        BronzeBanner.SetActive(false);

        if (rank == 0)
        {
            GoldBanner.SetActive(true);
        }

        if (rank == 1)
        {
            SilverBanner.SetActive(true);
        }

        if (rank == 2)
        {
            BronzeBanner.SetActive(true);
        }

        if (rank > 2)
        {
            PlayerRank.color = Color.white;
        }

        // A guild row moves the power label down, draws the sigil from the local guild when the
        // ids match and from the record otherwise, and shows the guild name; a row without a guild
        // hides the name.
        if (!string.IsNullOrEmpty(data.GuildId))
        {
            PowerLabel.gameObject.transform.localPosition = new Vector3(PowerLabel.gameObject.transform.localPosition.x, PowerPositionWithGuild, PowerLabel.gameObject.transform.localPosition.z);
            if (GameState.Player.Guild != null && GameState.Player.Guild.GuildId == data.GuildId)
            {
                GuildSigil.Render(GuildBannerRoot, GameState.Player.Guild);
                PlayerGuildName.gameObject.SetActive(true);
                PlayerGuildName.text = data.GuildName;
            }
            else
            {
                GuildSigil.Render(GuildBannerRoot, data);
                PlayerGuildName.gameObject.SetActive(true);
                PlayerGuildName.text = data.GuildName;
            }
        }
        else
        {
            PowerLabel.gameObject.transform.localPosition = new Vector3(PowerLabel.gameObject.transform.localPosition.x, PowerPositionWithNoGuild, PowerLabel.gameObject.transform.localPosition.z);
            PlayerGuildName.gameObject.SetActive(false);
        }

        PowerLabel.text = JB.LocWithParams("lb_power", Hash.Create(new object[] { "amount", data.Power.ToString("N0") }));
        AttacksLabel.text = JB.LocWithParams("lb_attacks", Hash.Create(new object[] { "amount", data.PVPAttackWins.ToString("N0") }));
        DefensesLabel.text = JB.LocWithParams("lb_defenses", Hash.Create(new object[] { "amount", data.PVPDefenseWins.ToString("N0") }));
        TrophyLabel.text = data.Trophies.ToString("N0");
    }

    public void OnEntryClick()
    {
        if (!this.IsSelf)
        {
            // Other players' rows open the PlayerDetailsInterior popup with the one-based rank and
            // the same record.
            LeaderboardFlyout popup = ServiceLocator.UIManager.OpenPopupImmediate<LeaderboardFlyout>("PlayerDetailsInterior");
            popup.Setup(this.Rank, this.Data);
        }
    }
}
