/*
 * Fills one row of a guild roster list from a GuildMember and a zero-based rank, and forwards taps
 * on the row to a handler given at setup. GuildViewInterior creates one row per sorted member and
 * passes rank 0, 1, 2 and so on. Setup must run before OnViewClicked, because Setup stores both
 * the handler and Member.
 */
using UnityEngine;

public class GuildMemberItem : MonoBehaviour {

	public GuildMemberItemClickHandler ClickCallback;
	
	public GuildMember Member;

    public UILabel NameLabel;
    public UILabel LevelLabel;
    public UILabel PowerLabel;
    public UILabel HonorLabel;

    public UISprite FirstPlaceBanner;
    public UISprite SecondPlaceBanner;
    public UISprite ThirdPlaceBanner;

    public UILabel RankLabel;
    public UILabel RoleLabel;

    public UISprite RankIcon;

    public GameObject YouBannerGO;
    public UILabel YouBannerLabel;

    /// <summary>
    /// rank is zero-based. Ranks 0 to 2 show one of the three place banners, and any higher rank
    /// colours RankLabel white instead; the label always shows rank + 1, so rank 0 reads as 1.
    /// </summary>
    public void Setup(GuildMember member, int rank, GuildMemberItemClickHandler onClicked) {
		ClickCallback = onClicked;
		Member = member;

		NameLabel.text = member.ScreenName;
		PowerLabel.text = JB.LocWithParams("power_label", Hash.Create("power", member.Power.ToString("N0")));
        LevelLabel.text = JB.LocWithParams("level_label", Hash.Create("level", member.PlayerLevel.ToString("N0")));
		HonorLabel.text = member.TrophyCount.ToString("N0");

        // All three banners are hidden first, so only the one matching this rank is shown even if
        // the prefab had others active.
        FirstPlaceBanner.gameObject.SetActive(false);
        SecondPlaceBanner.gameObject.SetActive(false);
        ThirdPlaceBanner.gameObject.SetActive(false);

        if (rank == 0) {
            FirstPlaceBanner.gameObject.SetActive(true);
        }
        else if (rank == 1) {
            SecondPlaceBanner.gameObject.SetActive(true);
        }
        else if (rank == 2) {
            ThirdPlaceBanner.gameObject.SetActive(true);
        }
        else {
            RankLabel.color = Color.white;
        }

        RankLabel.text = (rank + 1).ToString("N0");
        RoleLabel.text = JB.Loc("guild_role_" + member.Role);

        // Compares the member's user id with the signed-in player's id to mark the player's own
        // row.
        if (member.UserId == GameState.Authentication.PlatformUserId) {
            YouBannerGO.SetActive(true);
            YouBannerLabel.text = JB.Loc("you_label");
        }

        RankIcon.spriteName = ServiceLocator.Guilds.GetSpriteForRole(member.Role);
    }

    /// <summary>
    /// Passes the whole row so the receiver can read Member from it; nothing happens if no handler
    /// was given.
    /// </summary>
    public void OnViewClicked() {
		if (ClickCallback != null) {
			ClickCallback(this);
		}
	}
}
