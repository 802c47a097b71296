/// <summary>
/// The guild hall: its entry opens the guild screen, as the HUD's guild button does.
/// </summary>
public class GuildManagementInteraction : BaseInteraction
{
	public override string GetEntryText()
	{
		return JB.Loc("interaction_guild");
	}

	public override bool IsTappable
	{
		get { return true; }
	}

	public override void OnSelected()
	{
		ServiceLocator.UIManager.OpenPopupImmediate<GuildManagementPopup>("GuildPopup", showMask: true).Setup();
	}
}
