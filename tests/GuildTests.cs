using UnityEngine;
using Xunit;

[Collection("Engine")]
public class GuildTests
{
	[Fact]
	public void CreatedGuildIsFoundBySearch()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			bool created = false;
			new CreateGuildTransaction("Ember Watch", "Star", "FFFFFF", "002EB8", "Night patrol", "Open", 0, string.Empty) { SuccessCallback = t => created = true }.queue();
			GameServerFixture.StepUntil(() => created);
			Assert.Equal(Guild.RANK_MASTER, GameState.Player.Guild.MyRole);

			GuildSearchInterior search = new GameObject("Search").AddComponent<GuildSearchInterior>();
			search.SearchBox.value = "ember";
			search.OnSearchClicked();
			GameServerFixture.StepUntil(() => search.ScrollPanel.GetComponentInChildren<GuildListItem>() != null);

			GuildListItem item = search.ScrollPanel.GetComponentInChildren<GuildListItem>();
			Assert.Equal("Ember Watch", item.NameLabel.text);
			Assert.Equal(1, item.Digest.MemberCount);
		}
	}

	[Fact]
	public void GuildDetailsLoadTheRoster()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			GuildDigest digest = new GuildDigest();
			digest.GuildId = "g1";
			digest.GuildName = "Iron Vanguard";
			GuildViewInterior view = new GameObject("View").AddComponent<GuildViewInterior>();
			view.Setup(digest, null, null, null);
			view.BeginGuildLoad();
			GameServerFixture.StepUntil(() => view.ScrollPanel.GetComponentInChildren<GuildMemberItem>() != null);

			GuildMemberItem row = view.ScrollPanel.GetComponentInChildren<GuildMemberItem>();
			Assert.Equal("u2", row.Member.UserId);
			Assert.Equal(Guild.RANK_MASTER, row.Member.Role);
			Assert.Equal("Brenna", row.NameLabel.text);
		}
	}
}
