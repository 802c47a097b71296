/*
 * Debug login scene. When shown, it subscribes to every button tagged DebugIdentityChoice. A press
 * copies that button's identity fields into a new SocialNetworkUser, stores it as
 * GameState.UserProfile and loads the TitleScreen level. Chat is hidden here.
 */
using UnityEngine;

public class EditorLoginScene : BaseScene 
{
	public override void OnShow()
	{
		//get all the buttons hooked up
		base.OnShow();
		GameObject[] loginButtons = GameObject.FindGameObjectsWithTag("DebugIdentityChoice");
		for (int i = 0; i < loginButtons.Length; i++)
		{
			if (loginButtons[i].GetComponent<tk2dButton>() != null)
			{
				loginButtons[i].GetComponent<tk2dButton>().ButtonPressedEvent += DebugScreenController_ButtonPressedEvent;
			}
		}
	}

	private void DebugScreenController_ButtonPressedEvent(tk2dButton source)
	{
		// Each tagged button is expected to carry an EditorLoginScreenButton, whose fields become
		// the profile.
		EditorLoginScreenButton editorLoginScreenButton = source.gameObject.GetComponent<EditorLoginScreenButton>();
		GameLog.debug("Picked " + editorLoginScreenButton.FbUserId);		
		
		SocialNetworkUser user = new SocialNetworkUser();
		user.FirstName = editorLoginScreenButton.FirstName;
		user.LastName = editorLoginScreenButton.LastName;
		user.PlatformUserID = editorLoginScreenButton.FbUserId;
		user.FullName = user.FirstName + " " + user.LastName;
		GameState.UserProfile = user;

		// Goes through the controller that last ran Update.
		ServiceLocator.currentScreen.ChangeScreens("TitleScreen");
	}

	public override bool ShowChat()
	{
		return false;
	}
}
