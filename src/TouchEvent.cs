using UnityEngine;

public class TouchEvent : MonoBehaviour
{
	//EASY TOUCH CONTROLS

	public bool showPopUp;

	// At the start of the game..
	private void OnEnable()
	{
		// Subscribe at the different events
		EasyTouch.On_TouchDown += On_TouchDown;
		// These handlers are static EasyTouch events, so every subscription here must be matched
		// by a removal in UnsubscribeEvent.
		EasyTouch.On_TouchUp += On_TouchUp;
		EasyTouch.On_SimpleTap += On_TouchStart;
	}

	private void Start() {
		GameLog.info( "starting touch event", "TouchEvent" );
	}

	// At the end of the game (Unsubscribe)
	void OnDisable()
	{
		// Unsubscribing twice is harmless, since removing a handler that is not attached does
		// nothing.
		UnsubscribeEvent();
	}
	void OnDestroy()
	{
		UnsubscribeEvent();
	}
	void UnsubscribeEvent()
	{
		// Unsubscribe effects the static events, so put this when the target object is destroyed
		EasyTouch.On_TouchDown -= On_TouchDown;
		EasyTouch.On_TouchUp -= On_TouchUp;
		EasyTouch.On_SimpleTap -= On_TouchStart;
	}




	/// <summary>
	/// Wired to On_SimpleTap, not touch start; only a tap whose picked object is this very
	/// GameObject sets showPopUp.
	/// </summary>
	public void On_TouchStart( Gesture gesture) {
		GameLog.info( "CHECKING TOUCH", "TouchEvent" );
		Debug.Log(gesture.pickObject);
		Debug.Log(this.gameObject);
		// Is it a finger over our character
		if (gesture.pickObject == gameObject) {
			GameLog.info( "I was touched: " + gameObject.name, "TouchEvent" );
			showPopUp = true;
		}
	}

	public void On_TouchDown( Gesture gesture) {

	}

	public void On_TouchUp( Gesture gesture) {


	}

	void OnGUI() {

	}

	/// <summary>
	/// Window callback for a popup; pressing OK clears showPopUp.
	/// </summary>
	void ShowGUI(int windowID) {
		GUI.Label( new Rect( 65, 40, 200, 30 ), "A MESSAGE GOES HERE" );
		if (GUI.Button( new Rect( 150, 150, 75, 30 ), "OK" )) {
			showPopUp = false;
		}
	}

}
