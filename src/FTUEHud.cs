/*
 * A first-play login HUD: Init shows only the Google icon, and OnLogin asks the platform gaming
 * network to authenticate.
 */
using UnityEngine;

public class FTUEHud : MonoBehaviour
{
	public GameObject GoogleIcon;
	public GameObject AppleIcon;

	public void Init()
	{
		GoogleIcon.SetActive(true);
		AppleIcon.SetActive(false);
	}

	public void OnLogin()
	{
		ServiceLocator.PlatformGamingNetworkManager.HardAuthenticate();
	}
}
