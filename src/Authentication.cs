/// <summary>
/// Plain holder of a sign-in: account, platform and device identities, screen name and token.
/// </summary>
public class Authentication
{
	public string AccountId { get; set; }

	public string AuthenticationToken { get; set; }

	public string PlatformUserId { get; set; }

	public string ScreenName { get; set; }

	public string PlatformId { get; set; }

	public string DeviceId { get; set; }
}
