/*
 * Setup fills the row's labels and sigil from a GuildDigest and keeps the list owner's callback;
 * OnClick hands the row itself to that callback, so the owner reads the tapped guild from Digest.
 */
using System;
using UnityEngine;

/// <summary>
/// One guild in the search and recommendation list: name, sigil, members and honor. A tap opens
/// the guild's details.
/// </summary>
public class GuildListItem : MonoBehaviour
{
	public UILabel NameLabel;
	public UILabel MembersLabel;
	public UILabel HonorLabel;
	public UILabel PolicyLabel;
	public GameObject BannerRoot;

	public GuildDigest Digest;
	protected Action<GuildListItem> ClickCallback;

	public void Setup(GuildDigest guild, Action<GuildListItem> onGuildListItemClicked)
	{
		this.Digest = guild;
		this.ClickCallback = onGuildListItemClicked;
		this.name = "Guild " + guild.GuildName;
		this.NameLabel.text = guild.GuildName;
		// N0 gives whole numbers with group separators, so 1234 shows as 1,234 under an English
		// culture.
		this.MembersLabel.text = JB.LocWithParams("guild_details_members_label", Hash.Create("count", guild.MemberCount.ToString("N0"), "capacity", guild.Capacity.ToString("N0")));
		this.HonorLabel.text = guild.TotalHonor.ToString("N0");
		this.PolicyLabel.text = JB.LocWithParams("guild_details_policy_type", Hash.Create("policy", guild.Policy));
		GuildSigil.Render(this.BannerRoot, guild);
	}

	public void OnClick()
	{
		// A row given a null callback, or never set up, ignores taps.
		if (this.ClickCallback != null)
		{
			this.ClickCallback(this);
		}
	}
}
