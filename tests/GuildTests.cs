/*
 * Drives the guild popup with taps, as a player would, against the fixture's server. It checks
 * what the screens show and what a fresh login loads afterwards. OpenGuildPopupAs starts a new
 * session for a given user, so one test can switch between the members of a guild. Each tap that
 * waits on the server is followed by a StepUntil on the widget or state it should produce. Most
 * tests end by logging in again, so their last asserts read what the new session loaded.
 */
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class GuildTests
{
	/// <summary>
	/// Looks up the named child, which may be a slash path, under parent's transform and sends it
	/// OnClick as a tap. Transform.Find returns null for a missing name, so a wrong name fails the
	/// test here with a NullReferenceException.
	/// </summary>
	private static void Tap(Component parent, string child)
	{
		parent.transform.Find(child).gameObject.SendMessage("OnClick");
	}

	/// <summary>A device starts the game as this player (on the fixture's server) and opens the guild popup from the town.</summary>
	private static GuildManagementPopup OpenGuildPopupAs(GameServerFixture f, string userId, string token)
	{
		// The reset and the new HUD root come before StartAs, so each login builds its UI under a
		// fresh root; the tests call this helper whenever they switch players.
		Engine.Reset();
		ServiceLocator.HUDUIRoot = new GameObject("UI Root (HUD)");
		f.StartAs(userId, token);
		// A daily bonus due on arrival is closed first, as the player would.
		if (ServiceLocator.UIManager.GetPopup<DailyBonusPopup>() != null)
		{
			Tap(ServiceLocator.UIManager.GetPopup<DailyBonusPopup>(), "CloseButton");
		}
		// The town HUD's Sigil child opens the guild popup, which is then read back from the UI
		// manager.
		Tap(ServiceLocator.UIManager.TownHUD, "Sigil");
		return ServiceLocator.UIManager.GetPopup<GuildManagementPopup>();
	}

	/// <summary>Taps a listed guild and waits for its details and roster.</summary>
	private static GuildViewInterior ViewGuild(GuildSearchInterior search, string name)
	{
		// Search results come from the server, so the row named "Guild " plus the name is awaited
		// before it is tapped.
		GameServerFixture.StepUntil(() => search.ScrollPanel.transform.Find("Guild " + name) != null);
		Tap(search.ScrollPanel, "Guild " + name);
		// The view interior can exist before its roster has loaded; a first GuildMemberItem marks
		// that the guild's details have arrived.
		GameServerFixture.StepUntil(() => search.ViewInterior != null && search.ViewInterior.ScrollPanel.GetComponentInChildren<GuildMemberItem>() != null);
		return search.ViewInterior;
	}

	[Fact]
	public void OpenGuildIsJoinedByTap()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			// Iron Vanguard is joined by a single tap here, and the first row of its roster is its
			// master, Brenna.
			GuildManagementPopup popup = OpenGuildPopupAs(f, "u4", "t-dorran");
			GuildViewInterior view = ViewGuild(popup.GetComponentInChildren<GuildSearchInterior>(), "Iron Vanguard");
			GuildMemberItem row = view.ScrollPanel.GetComponentInChildren<GuildMemberItem>();
			Assert.Equal(("Brenna", Guild.RANK_MASTER), (row.NameLabel.text, row.Member.Role));
			Tap(view, "JoinButtonGO");
			// Joining rebuilds the guild popup, so the popup is looked up again on every frame
			// until it shows the manage interior.
			GameServerFixture.StepUntil(() => ServiceLocator.UIManager.GetPopup<GuildManagementPopup>() != null && ServiceLocator.UIManager.GetPopup<GuildManagementPopup>().GetComponentInChildren<GuildManageInterior>() != null);
			// The member count reads 2 once Dorran has joined.
			Assert.Equal("Members 2/30", ServiceLocator.UIManager.GetPopup<GuildManagementPopup>().GetComponentInChildren<GuildManageInterior>().MembersLabel.text);

			// A second login as Dorran takes the guild name from what the server stored.
			OpenGuildPopupAs(f, "u4", "t-dorran");
			Assert.Equal("Iron Vanguard", GameState.Player.Guild.GuildName);
		}
	}

	[Fact]
	public void RequestToAClosedGuildIsApprovedByItsMaster()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			GuildSearchInterior search = OpenGuildPopupAs(f, "u1", "t-aldric").GetComponentInChildren<GuildSearchInterior>();
			// The term is lowercase and partial, yet Silent Lanterns is listed.
			search.SearchBox.value = "silent";
			Tap(search, "SearchButton");
			Tap(ViewGuild(search, "Silent Lanterns"), "JoinButtonGO");
			// For this guild the join tap only records a request under the id g2, so Aldric still
			// has no guild.
			GameServerFixture.StepUntil(() => GameState.Player.GuildInviteSent.Contains("g2"));
			Assert.Null(GameState.Player.Guild);

			GuildManagementPopup popup = OpenGuildPopupAs(f, "u3", "t-corwin");
			// The guild reloads as the popup opens; the master answers once the roster shows.
			GameServerFixture.StepUntil(() => popup.GetComponentInChildren<GuildManageInterior>().ScrollPanel.GetComponentInChildren<GuildMemberItem>() != null);
			// Tab2 of this popup holds the requests interior, and Aldric's request is its first
			// row.
			Tap(popup, "Tab2ButtonContainer");
			GuildPendingInviteItem request = popup.GetComponentInChildren<GuildRequestsInterior>().ScrollPanel.GetComponentInChildren<GuildPendingInviteItem>();
			Assert.Equal("Aldric", request.NameLabel.text);
			Tap(request, "YesButton");
			// Approval is complete when the request list is empty and the roster has grown to 2.
			GameServerFixture.StepUntil(() => GameState.Player.Guild.ReceivedGuildRequests.Count == 0 && GameState.Player.Guild.Roster.Count == 2);

			// Aldric's next login shows him in Silent Lanterns.
			OpenGuildPopupAs(f, "u1", "t-aldric");
			Assert.Equal("Silent Lanterns", GameState.Player.Guild.GuildName);
		}
	}

	[Fact]
	public void GuildIsCreatedWithItsSigilButNotWithoutANameAndFoundBySearch()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			GuildManagementPopup popup = OpenGuildPopupAs(f, "u4", "t-dorran");
			Tap(popup, "Tab2ButtonContainer");
			GuildCreateEditInterior create = popup.GetComponentInChildren<GuildCreateEditInterior>();
			// Submitting with an empty name is refused, and a flyup message appears under the HUD
			// root.
			Tap(create, "SubmitButton");
			Assert.Equal("Enter a name", ServiceLocator.HUDUIRoot.GetComponentInChildren<FlyupTextBehavior>().GetComponentInChildren<UILabel>().text);

			create.NameInput.value = "Ash Circle";
			// Index 1 of the sigil grid, index 2 of the background grid and index 1 of the
			// foreground grid are chosen. After the relog these come back as Star, 33FF66 and
			// FFD700.
			create.SigilGrid.GetComponentsInChildren<GuildSigilSelectItem>()[1].SendMessage("OnClick");
			create.BackgroundGrid.GetComponentsInChildren<GuildColorSelectItem>()[2].SendMessage("OnClick");
			create.ForegroundGrid.GetComponentsInChildren<GuildColorSelectItem>()[1].SendMessage("OnClick");
			// The policy button's choice comes back as Invite after the relog.
			Tap(create, "PolicyButton");
			Tap(create, "SubmitButton");
			// A created guild replaces the popup, so the wait is for a popup instance that is not
			// the old one.
			GameServerFixture.StepUntil(() => ServiceLocator.UIManager.GetPopup<GuildManagementPopup>() != null && ServiceLocator.UIManager.GetPopup<GuildManagementPopup>() != popup);
			Assert.Equal(Guild.RANK_MASTER, GameState.Player.Guild.MyRole);
			popup = ServiceLocator.UIManager.GetPopup<GuildManagementPopup>();
			// Once Dorran is in a guild, Tab3 holds the search interior, titled with the alliance
			// search text.
			Tap(popup, "Tab3ButtonContainer");
			GuildSearchInterior search = popup.GetComponentInChildren<GuildSearchInterior>();
			Assert.Equal(JB.Loc("guild_search_alliance_label"), search.SearchTitleLabel.text);
			search.SearchBox.value = "ash";
			Tap(search, "SearchButton");
			// The new guild is found with one member, its creator.
			GameServerFixture.StepUntil(() => search.ScrollPanel.GetComponentInChildren<GuildListItem>() != null);
			GuildListItem item = search.ScrollPanel.GetComponentInChildren<GuildListItem>();
			Assert.Equal(("Ash Circle", 1), (item.NameLabel.text, item.Digest.MemberCount));

			OpenGuildPopupAs(f, "u4", "t-dorran");
			Guild guild = GameState.Player.Guild;
			Assert.Equal(new[] { "Ash Circle", "Star", "33FF66", "FFD700", "Invite" }, new[] { guild.GuildName, guild.Herald, guild.HeraldColorChoice, guild.HeraldForegroundColorChoice, guild.Policy });
		}
	}

	[Fact]
	public void EditedGuildKeepsItsDescriptionAndMessageOfTheDayIsSaved()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			// Brenna's popup opens on the manage interior. Its roster is awaited before the edit
			// buttons are used.
			GuildManageInterior manage = OpenGuildPopupAs(f, "u2", "t-brenna").GetComponentInChildren<GuildManageInterior>();
			GameServerFixture.StepUntil(() => manage.ScrollPanel.GetComponentInChildren<GuildMemberItem>() != null);
			Assert.Equal("Brenna", manage.ScrollPanel.GetComponentInChildren<GuildMemberItem>().NameLabel.text);
			Tap(manage, "EditMOTDGO");
			manage.MOTDInput.value = "Meet at dawn";
			// Submit sends the message of the day without a wait here; the relog at the end shows
			// that it was kept.
			manage.MOTDInput.Submit();
			Tap(manage, "EditGuildGO");
			// The edit form is prefilled with the current description, so a submit that changes
			// only the trophy field keeps the description.
			Assert.Equal("We hold the line", manage.EditInterior.DescriptionInput.value);
			manage.EditInterior.MinTrophiesInput.value = "40";
			Tap(manage.EditInterior, "SubmitButton");
			// The wait ends once the server's answer has set RequiredTrophies to 40.
			GameServerFixture.StepUntil(() => GameState.Player.Guild.RequiredTrophies == 40);

			OpenGuildPopupAs(f, "u2", "t-brenna");
			Guild guild = GameState.Player.Guild;
			Assert.Equal(new[] { "We hold the line", "Chevron", "40", "Meet at dawn" }, new[] { guild.Description, guild.Herald, guild.RequiredTrophies.ToString(), guild.GuildMOTD });
		}
	}

	[Fact]
	public void GuildMembersSeeEachOthersChatAndTheGuildsUpdates()
	{
		using (GameServerFixture f = new GameServerFixture())
		{
			GuildManagementPopup popup = OpenGuildPopupAs(f, "u4", "t-dorran");
			Tap(ViewGuild(popup.GetComponentInChildren<GuildSearchInterior>(), "Iron Vanguard"), "JoinButtonGO");
			GameServerFixture.StepUntil(() => GameState.Player.Guild != null);
			ChatView chat = ServiceLocator.Chat.View;
			chat.MessageInput.value = "Hello guild";
			chat.MessageInput.Submit();
			// A message made of only a space is submitted as well. The count of 2 rows below, with
			// Brenna's update as the second, shows it adds no row.
			chat.MessageInput.value = " ";
			chat.MessageInput.Submit();
			// Waits until Dorran's own message appears.
			GameServerFixture.StepUntil(() => chat.ScrollPanel.GetComponentInChildren<ChatMessageItem>() != null);

			// Brenna logs into the same guild and changes the message of the day, which puts
			// "Brenna updated the guild" into the guild chat.
			GuildManageInterior manage = OpenGuildPopupAs(f, "u2", "t-brenna").GetComponentInChildren<GuildManageInterior>();
			GameServerFixture.StepUntil(() => manage.ScrollPanel.GetComponentInChildren<GuildMemberItem>() != null);
			Tap(manage, "EditMOTDGO");
			manage.MOTDInput.value = "Meet at dawn";
			manage.MOTDInput.Submit();
			// The new login has its own chat view, so the view is fetched again.
			chat = ServiceLocator.Chat.View;
			GameServerFixture.StepUntil(() => chat.ScrollPanel.GetComponentsInChildren<ChatMessageItem>().Length == 2);
			ChatMessageItem[] rows = chat.ScrollPanel.GetComponentsInChildren<ChatMessageItem>();
			Assert.Equal(new[] { "Dorran", "Hello guild", "Brenna updated the guild" }, new[] { rows[0].SenderLabel.text, rows[0].TextLabel.text, rows[1].TextLabel.text });
			// Tapping a sender's name opens that member's details popup.
			Tap(rows[0], "SenderLabel");
			Assert.Equal("Dorran", ServiceLocator.UIManager.GetPopup<GuildMemberDetails>().PlayerName.text);

			OpenGuildPopupAs(f, "u4", "t-dorran");
			// Dorran's next login loads the same two rows.
			GameServerFixture.StepUntil(() => ServiceLocator.Chat.View.ScrollPanel.GetComponentsInChildren<ChatMessageItem>().Length == 2);
		}
	}
}
