/*
 * Setup fills the form with blank text and the first tuning option for shape and both colours.
 * SetupEdit fills it from an existing guild and stores the cancel and success callbacks. Both
 * paths go through Fill. Each picker click changes one of Shape, BackgroundColor or
 * ForegroundColor and calls RenderSigil to redraw. Submit queues an edit or a create transaction,
 * depending on whether Fill was given a guild. It shows a waiting screen, and each result handler
 * closes that screen before acting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The guild form: name, description, join policy, honor needed and the sigil (shape, background
/// and foreground colour). As the popup's Create tab it founds a guild with the player as master;
/// opened by SetupEdit it changes the player's guild.
/// </summary>
public class GuildCreateEditInterior : IGuildInterior
{
	public UIInput NameInput;
	public UIInput DescriptionInput;
	public UIInput MinTrophiesInput;
	public UILabel PolicyLabel;
	public UILabel SubmitLabel;
	public GameObject CancelButtonGO;
	public UIGrid SigilGrid;
	public UIGrid BackgroundGrid;
	public UIGrid ForegroundGrid;
	public GameObject BannerRoot;

	public string Shape;
	public string BackgroundColor;
	public string ForegroundColor;
	public string Policy = "Open";

	/// <summary>
	/// Null in create mode. Fill sets it, and it decides which transaction OnSubmitClicked queues
	/// and which branch OnSubmitted takes.
	/// </summary>
	protected Guild EditingGuild;
	/// <summary>
	/// Only SetupEdit sets these callbacks, and both are null-checked before use.
	/// </summary>
	protected Action EditCancelled;
	protected Action EditSucceeded;
	protected GuildSigil Sigil;
	protected List<GuildSigilSelectItem> SigilItems;
	protected List<GuildColorSelectItem> BackgroundItems;
	protected List<GuildColorSelectItem> ForegroundItems;

	public override void Setup(GuildManagementPopup parent)
	{
		base.Setup(parent);
		MasterTuningComponent tuning = MasterTuningComponent.Instance;
		// Reads index 0 of each tuning list, so each list needs at least one option or the lookup
		// throws.
		this.Fill(null, string.Empty, "Open", 0, tuning.SigilOptions[0], tuning.SigilBackgroundColorOptions[0], tuning.SigilForegroundOptions[0]);
	}

	public void SetupEdit(Guild guild, Action editCancelledCallback, Action editSuccessCallback)
	{
		this.EditCancelled = editCancelledCallback;
		this.EditSucceeded = editSuccessCallback;
		this.Fill(guild, guild.Description, guild.Policy, guild.RequiredTrophies, guild.Herald, guild.HeraldColorChoice, guild.HeraldForegroundColorChoice);
	}

	protected void Fill(Guild guild, string description, string policy, int minTrophies, string shape, string background, string foreground)
	{
		this.EditingGuild = guild;
		MasterTuningComponent tuning = MasterTuningComponent.Instance;
		// The picker items are built on the first Fill only. A later Fill, for example SetupEdit
		// after Setup, reuses them and only moves the selection in RenderSigil.
		if (this.SigilItems == null)
		{
			this.SigilItems = new List<GuildSigilSelectItem>();
			foreach (string option in tuning.SigilOptions)
			{
				GameObject go = this.AddItem(this.SigilGrid, "GuildSigilSelectItem");
				go.GetComponent<GuildSigilSelectItem>().Setup(option, this.OnSigilClicked);
				this.SigilItems.Add(go.GetComponent<GuildSigilSelectItem>());
			}
			this.BackgroundItems = this.AddSwatches(this.BackgroundGrid, tuning.SigilBackgroundColorOptions, this.OnBackgroundClicked);
			this.ForegroundItems = this.AddSwatches(this.ForegroundGrid, tuning.SigilForegroundOptions, this.OnForegroundClicked);
		}
		// A guild's name stays once founded; only a new guild gets one.
		this.NameInput.gameObject.SetActive(guild == null);
		this.NameInput.value = guild == null ? string.Empty : guild.GuildName;
		this.DescriptionInput.value = description ?? string.Empty;
		this.MinTrophiesInput.value = minTrophies.ToString();
		this.Policy = policy ?? "Open";
		this.PolicyLabel.text = this.Policy;
		this.SubmitLabel.text = JB.Loc(guild == null ? "guild_create_button" : "guild_save_button");
		// Cancel shows only when editing, the one mode whose cancel has a callback to run.
		this.CancelButtonGO.SetActive(guild != null);
		this.Shape = shape;
		this.BackgroundColor = background;
		this.ForegroundColor = foreground;
		this.RenderSigil();
	}

	protected GameObject AddItem(UIGrid grid, string prefab)
	{
		GameObject go = ServiceLocator.ResourceCache.FetchPrefabFromDisk(prefab);
		grid.AddChild(go.transform);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	protected List<GuildColorSelectItem> AddSwatches(UIGrid grid, List<string> colors, GuildColorItemClickHandler onClicked)
	{
		List<GuildColorSelectItem> items = new List<GuildColorSelectItem>();
		foreach (string color in colors)
		{
			GuildColorSelectItem item = this.AddItem(grid, "GuildColorSelectItem").GetComponent<GuildColorSelectItem>();
			item.Setup(color, onClicked);
			items.Add(item);
		}
		grid.Reposition();
		return items;
	}

	/// <summary>Draws the chosen sigil and rims the chosen shape and colours in the pickers.</summary>
	protected void RenderSigil()
	{
		if (this.Sigil != null)
		{
			// The previous sigil is removed at once, so only the new drawing sits under
			// BannerRoot.
			DestroyImmediate(this.Sigil.gameObject);
		}
		this.Sigil = GuildSigil.Render(this.BannerRoot, this.Shape, this.BackgroundColor, this.ForegroundColor);
		foreach (GuildSigilSelectItem item in this.SigilItems)
		{
			// Matching is by exact string. A stored shape or colour missing from the tuning
			// options leaves no item in that picker selected.
			item.SetSelected(item.Shape == this.Shape);
		}
		foreach (GuildColorSelectItem item in this.BackgroundItems)
		{
			item.SetSelected(item.ColorSwatch == this.BackgroundColor);
		}
		foreach (GuildColorSelectItem item in this.ForegroundItems)
		{
			item.SetSelected(item.ColorSwatch == this.ForegroundColor);
		}
	}

	public void OnSigilClicked(GuildSigilSelectItem item)
	{
		this.Shape = item.Shape;
		this.RenderSigil();
	}

	public void OnBackgroundClicked(GuildColorSelectItem item)
	{
		this.BackgroundColor = item.ColorSwatch;
		this.RenderSigil();
	}

	public void OnForegroundClicked(GuildColorSelectItem item)
	{
		this.ForegroundColor = item.ColorSwatch;
		this.RenderSigil();
	}

	public void OnPolicyClicked()
	{
		List<string> options = ServiceLocator.Guilds.PolicyOptions;
		// Steps to the next option and wraps. With three options and Policy at index 2, (2 + 1) %
		// 3 gives 0. A Policy not in the list gives IndexOf -1, so it moves to index 0.
		this.Policy = options[(options.IndexOf(this.Policy) + 1) % options.Count];
		this.PolicyLabel.text = this.Policy;
	}

	public void OnCancelClicked()
	{
		if (this.EditCancelled != null)
		{
			this.EditCancelled();
		}
	}

	public void OnSubmitClicked()
	{
		// The name is only used, and only required, when creating. An edit sends no name.
		string name = (this.NameInput.value ?? string.Empty).Trim();
		int minTrophies;
		// Unparsable input leaves minTrophies at 0, and Math.Max below lifts negatives to 0. For
		// example, "abc" and "-5" both send 0.
		int.TryParse(this.MinTrophiesInput.value, out minTrophies);
		string description = (this.DescriptionInput.value ?? string.Empty).Trim();
		BaseTransaction transaction;
		if (this.EditingGuild != null)
		{
			transaction = new EditGuildTransaction(this.Shape, this.ForegroundColor, this.BackgroundColor, description, this.Policy, Math.Max(0, minTrophies));
		}
		else if (name == string.Empty)
		{
			ServiceLocator.UIManager.ShowFlyupText(JB.Loc("guild_validation_failed_EnterName"), FlyupTextBehavior.ERROR, "FlyupText");
			return;
		}
		else
		{
			transaction = new CreateGuildTransaction(name, this.Shape, this.ForegroundColor, this.BackgroundColor, description, this.Policy, Math.Max(0, minTrophies), string.Empty);
		}
		// Opened before queueing. Both result handlers close it first and act in the close
		// callback.
		WaitingScreen.OpenScreen(JB.Loc("loading"));
		transaction.SuccessCallback = this.OnSubmitted;
		transaction.ErrorCallback = this.OnSubmitFailed;
		transaction.queue();
	}

	public void OnSubmitFailed(BaseTransaction transaction)
	{
		// The error flyup waits until the waiting screen has closed, so it is not hidden behind
		// it.
		WaitingScreen.CloseScreen(() => ServiceLocator.UIManager.ShowFlyupText(transaction.ErrorMessage, FlyupTextBehavior.ERROR, "FlyupText"));
	}

	public void OnSubmitted(BaseTransaction transaction)
	{
		WaitingScreen.CloseScreen(() => {
			ServiceLocator.Guilds.GuildSigilDirty = true;
			if (this.EditingGuild != null)
			{
				// After an edit, only the success callback runs. The popup stays open and no stats
				// are counted.
				GameState.Player.Guild.BroadcastHeraldUpdate(this.Shape);
				if (this.EditSucceeded != null)
				{
					this.EditSucceeded();
				}
				return;
			}
			ServiceLocator.Stats.Count("guild", "member", "created");
			// Stores server time in seconds, converted from the projected milliseconds.
			ServiceLocator.Guilds.MembersUpdateTimestamp = ServiceLocator.time.projectedServerTimeInMilliseconds / 1000.0;
			ServiceLocator.UIManager.ShowFlyupText(JB.LocWithParams("guild_create_successful", Hash.Create("guildName", GameState.Player.Guild.GuildName)), FlyupTextBehavior.DEFAULT, "FlyupText");
			// Create path: count the event, confirm by name, then close this popup before queueing
			// the new one.
			Parent.Close();
			// The popup opens again in its in-guild form.
			ServiceLocator.UIManager.QueuePopup<GuildManagementPopup>("GuildPopup", true, true, -1).Setup();
			ServiceLocator.Chat.JoinGuildChat(GameState.Player.Guild.RealTimeChannel);
		});
	}
}
