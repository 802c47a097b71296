/*
 * Shows one pending join request as a row with the player's name, level, power and honor, and
 * routes its yes and no buttons to two separate handlers supplied by Setup.
 */
using UnityEngine;

public class GuildPendingInviteItem : MonoBehaviour {
    public GuildPendingItemClickHandler IgnoreCallback;
    public GuildPendingItemClickHandler ClickCallback;
	public GuildMember Member;

    public UILabel NameLabel;
    public UILabel LevelLabel;
    public UILabel PowerLabel;
    public UILabel HonorLabel;
    
	public void Setup(GuildMember member, GuildPendingItemClickHandler onClicked, GuildPendingItemClickHandler onIgnoreCallback) {
		ClickCallback = onClicked;
        IgnoreCallback = onIgnoreCallback;
		Member = member;

		NameLabel.text = member.ScreenName;
		PowerLabel.text = JB.LocWithParams("power_label", Hash.Create("power", member.Power.ToString("N0")));
        LevelLabel.text = JB.LocWithParams("level_label", Hash.Create("level", member.PlayerLevel.ToString("N0")));
		HonorLabel.text = member.TrophyCount.ToString("N0");
	}

    /// <summary>
    /// GuildRequestsInterior supplies OnInviteCancelled as this handler, so the no button declines
    /// the request.
    /// </summary>
    public void OnNoClicked() {
        if(IgnoreCallback != null) {
            IgnoreCallback(this);
        }
    }

	public void OnYesClicked() {
		if (ClickCallback != null) {
			ClickCallback(this);
		}
	}
}
