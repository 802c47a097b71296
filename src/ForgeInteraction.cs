/// <summary>
/// The forge. Its jobs screen (JobsPopup, that ShowPopup opens for JobManager) is not in the
/// build yet, so it offers no entry of its own.
/// </summary>
public class ForgeInteraction : BaseInteraction
{
}
