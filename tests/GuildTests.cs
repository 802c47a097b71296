using UnityEngine;
using Xunit;

[Collection("Engine")]
public class GuildTests
{
	private static void Tap(Component parent, string child)
	{
		parent.transform.Find(child).gameObject.SendMessage("OnClick");
	}

	[Fact]
	public void CreatedGuildIsFoundBySearch()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u1", "t-aldric");
			GuildManagementPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<GuildManagementPopup>("GuildPopup", true);
			popup.Setup();
			Tap(popup, "Tab2ButtonContainer");
			GuildCreateEditInterior create = popup.GetComponentInChildren<GuildCreateEditInterior>();
			create.NameInput.value = "Ember Watch";
			Tap(create, "SubmitButton");
			GameServerFixture.StepUntil(() => ServiceLocator.UIManager.GetPopup<GuildManagementPopup>() != null && ServiceLocator.UIManager.GetPopup<GuildManagementPopup>() != popup);
			Assert.Equal(Guild.RANK_MASTER, GameState.Player.Guild.MyRole);

			popup = ServiceLocator.UIManager.GetPopup<GuildManagementPopup>();
			Tap(popup, "Tab3ButtonContainer");
			GuildSearchInterior search = popup.GetComponentInChildren<GuildSearchInterior>();
			Assert.Equal(JB.Loc("guild_search_alliance_label"), search.SearchTitleLabel.text);
			search.SearchBox.value = "ember";
			Tap(search, "SearchButton");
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

	[Fact]
	public void ManageTabShowsTheReloadedRoster()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			f.StartAs("u2", "t-brenna");
			// The roster held since login has gone stale; the tab reloads the guild from the server.
			GameState.Player.Guild.Roster.Clear();
			GuildManagementPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<GuildManagementPopup>("GuildPopup", true);
			popup.Setup();
			GuildManageInterior manage = popup.GetComponentInChildren<GuildManageInterior>();
			GameServerFixture.StepUntil(() => manage.ScrollPanel.GetComponentInChildren<GuildMemberItem>() != null);

			Assert.Equal("Brenna", manage.ScrollPanel.GetComponentInChildren<GuildMemberItem>().NameLabel.text);
		}
	}
}
