/// <summary>
/// A shop entry that shows a tooltip of its own; the shop hides it when the player moves on.
/// </summary>
public interface IEventsInterceptor
{
	void HideTooltip();
}
