using System;
using UnityEngine;

/// <summary>
/// A "please wait" cover with a message over the HUD while a server reply is awaited. CloseScreen
/// takes it away and then runs the callback.
/// </summary>
public class WaitingScreen : MonoBehaviour
{
	public const string PREFAB = "WaitingScreen";

	public UILabel Message;

	private static WaitingScreen current;

	public static bool IsOpen
	{
		get { return current != null; }
	}

	public static void OpenScreen(string message)
	{
		if (current == null)
		{
			GameObject prefab = ServiceLocator.ResourceCache.LoadPrefab(PREFAB);
			current = NGUITools.AddChild(ServiceLocator.HUDUIRoot, prefab).GetComponent<WaitingScreen>();
		}
		current.Message.text = message;
	}

	public static void CloseScreen(Action callback = null)
	{
		if (current != null)
		{
			Destroy(current.gameObject);
			current = null;
		}
		if (callback != null)
		{
			callback();
		}
	}
}
