/*
 * Login scene that loads TitleScreen when a profile result arrives as a Hashtable. Any other
 * result type is ignored.
 */
using System.Collections;
using UnityEngine;

public class LoginScene : BaseScene
{
	public override void OnShow()
	{
	}

	protected void attemptLogin(tk2dButton source)
	{
	}
	
	protected void onMeCompleteRequest(string path, object result)
	{
		Hashtable me = result as Hashtable;

		if(me != null)
		{
			ServiceLocator.currentScreen.ChangeScreens("TitleScreen");
		}
	}

	public override void OnUpdate()
	{
	}
	
	public override bool ShowChat()
	{
		return false;
	}
}
