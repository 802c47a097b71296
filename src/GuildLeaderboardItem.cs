using UnityEngine;

/// <summary>
/// One guild's row on the guild leaderboard: its rank (0-based in, shown 1-based), sigil, name,
/// members and honor; the player's own guild is marked.
/// </summary>
public class GuildLeaderboardItem : MonoBehaviour
{
	public UILabel RankLabel;
	public UILabel NameLabel;
	public UILabel MembersLabel;
	public UILabel HonorLabel;
	public GameObject BannerRoot;
	public GameObject YouBanner;

	public GuildDigest Digest;

	public void Setup(GuildDigest digest, int rank)
	{
		this.Digest = digest;
		this.name = "Guild " + digest.GuildName;
		this.RankLabel.text = (rank + 1).ToString("N0");
		this.NameLabel.text = digest.GuildName;
		this.MembersLabel.text = JB.LocWithParams("guild_details_members_label", Hash.Create("count", digest.MemberCount.ToString("N0"), "capacity", digest.Capacity.ToString("N0")));
		this.HonorLabel.text = digest.TotalHonor.ToString("N0");
		this.YouBanner.SetActive(digest.IsPlayerGuild);
		GuildSigil.Render(this.BannerRoot, digest);
	}
}
