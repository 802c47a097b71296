/// <summary>
/// Time unit sizes.
/// </summary>
public class Constants
{
	public const int SEC_PER_MIN = 60;
	public const int MIN_PER_HOUR = 60;
	public const int HOURS_PER_DAY = 24;
	/// <summary>
	/// 60 × 60 = 3600 seconds.
	/// </summary>
	public const int SEC_PER_HOUR = SEC_PER_MIN * MIN_PER_HOUR;
	/// <summary>
	/// A double, so milliseconds divided by it keep fractional seconds.
	/// </summary>
	public const double MSEC_PER_SEC = 1000.0;
}
