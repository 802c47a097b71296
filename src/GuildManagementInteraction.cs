/// <summary>
/// The guild hall. Its screen (GuildManagementPopup) is not in the build yet, so it offers no
/// entry of its own.
/// </summary>
public class GuildManagementInteraction : BaseInteraction
{
}
