/// <summary>
/// The account this device logs in as: the id and token that the server handed out, kept as
/// persisted properties (so the external mirror keeps them across a reinstall).
/// </summary>
public class UserIdentificationManager
{
	public const string ACCOUNT_AUTH_TOKEN = "ACCOUNT_AUTH_TOKEN";
	public const string ACCOUNT_PLATFORM_USER_ID = "ACCOUNT_PLATFORM_USER_ID";

	public string UserId
	{
		get { return ServiceLocator.persistence.getProperty(ACCOUNT_PLATFORM_USER_ID); }
	}

	public string AuthToken
	{
		get { return ServiceLocator.persistence.getProperty(ACCOUNT_AUTH_TOKEN); }
	}

	public void recordAccountCredentials(string userId, object authHash)
	{
		ServiceLocator.persistence.setProperty(ACCOUNT_PLATFORM_USER_ID, userId);
		ServiceLocator.persistence.setProperty(ACCOUNT_AUTH_TOKEN, authHash == null ? string.Empty : authHash.ToString());
		ServiceLocator.persistence.saveAll();
	}
}
