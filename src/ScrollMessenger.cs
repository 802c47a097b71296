/*
 * Forwards EasyTouch drag and tap gestures that hit this GameObject to MessageTarget as Unity
 * SendMessage calls, passing the Gesture along. Start subscribes five handlers to the static
 * EasyTouch events and OnDisable removes them. Once the first Start has run, OnEnable calls Start
 * again, so the subscriptions follow the enabled state. Each handler drops gestures picked on
 * other objects and gestures that arrive while an assigned target is inactive. It logs an error
 * when no target is set, and otherwise sends the matching message name.
 */
using UnityEngine;

public class ScrollMessenger : MonoBehaviour
{
	/// <summary>
	/// These are the method names invoked on MessageTarget through SendMessage, so the receiver
	/// should define methods with these names that take a Gesture.
	/// </summary>
	private const string OnDrag = "OnScrollDrag";
	private const string OnDragStart = "OnScrollDragStart";
	private const string OnDragEnd = "OnScrollDragEnd";
	private const string OnSimpleTap = "OnScrollClicked";
	private const string OnDoubleTap = "OnScrollDoubleClicked";

	public GameObject MessageTarget;
	/// <summary>
	/// Set by the first Start. Unity calls OnEnable before Start on first activation, so without
	/// this flag that activation would subscribe every handler twice.
	/// </summary>
	private bool started;
	void Start() {
		EasyTouch.On_Drag += EasyTouch_On_Drag;
		EasyTouch.On_DragStart += EasyTouch_On_DragStart;
		EasyTouch.On_DragEnd += EasyTouch_On_DragEnd;
		EasyTouch.On_SimpleTap += EasyTouch_On_SimpleTap;
		EasyTouch.On_DoubleTap += EasyTouch_On_DoubleTap;
		started = true;
	}

	void OnEnable() {
		if (started) {
			Start();
		}
	}
    /// <summary>
    /// Unsubscribes on disable. A later enable subscribes again through OnEnable.
    /// </summary>
    void OnDisable() {
		EasyTouch.On_Drag -= EasyTouch_On_Drag;
		EasyTouch.On_DragStart -= EasyTouch_On_DragStart;
		EasyTouch.On_DragEnd -= EasyTouch_On_DragEnd;
		EasyTouch.On_SimpleTap -= EasyTouch_On_SimpleTap;
		EasyTouch.On_DoubleTap -= EasyTouch_On_DoubleTap;
	}

	void EasyTouch_On_Drag(Gesture gesture) {
		// The pick check comes first, so gestures on other objects return silently. An assigned
		// but inactive target is also ignored without logging. Only a gesture on this object with
		// no target reaches the error below.
		if (gesture.pickObject != gameObject || (MessageTarget != null && !MessageTarget.activeSelf)) {
			return;
		}
		if (MessageTarget == null) {
			GameLog.error("ScrollSlider does not have a valid MessageTarget!");
			return;
		}
		if (string.IsNullOrEmpty(OnDrag)) {
			GameLog.error("ScrollSlider OnDrag was not set in the inspector!");
			return;
		}
		// SendMessage calls every MonoBehaviour on MessageTarget that has a method of this name,
		// passing the Gesture as its single argument.
		MessageTarget.SendMessage(OnDrag, gesture);
	}
		
	/// <summary>
	/// Uses the same filtering as EasyTouch_On_Drag and forwards the start of a drag.
	/// </summary>
	void EasyTouch_On_DragStart(Gesture gesture) {
		if (gesture.pickObject != gameObject || (MessageTarget != null && !MessageTarget.activeSelf)) {
			return;
		}
		if (MessageTarget == null) {
			GameLog.error("ScrollSlider does not have a valid MessageTarget!");
			return;
		}
		if (string.IsNullOrEmpty(OnDragStart)) {
			GameLog.error("ScrollSlider OnDragStart was not set in the inspector!");
			return;
		}
			
		MessageTarget.SendMessage(OnDragStart, gesture);
		}
		
	/// <summary>
	/// Uses the same filtering as EasyTouch_On_Drag and forwards the end of a drag.
	/// </summary>
	void EasyTouch_On_DragEnd(Gesture gesture) {
		if (gesture.pickObject != gameObject || (MessageTarget != null && !MessageTarget.activeSelf)) {
			return;
		}
		if (MessageTarget == null) {
			GameLog.error("ScrollSlider does not have a valid MessageTarget!");
			return;
		}
		if (string.IsNullOrEmpty(OnDragEnd)) {
			GameLog.error("ScrollSlider OnDragEnd was not set in the inspector!");
			return;
		}
		MessageTarget.SendMessage(OnDragEnd, gesture);
	}
		
	/// <summary>
	/// Uses the same filtering as EasyTouch_On_Drag and forwards a single tap.
	/// </summary>
	void EasyTouch_On_SimpleTap(Gesture gesture) {
		if (gesture.pickObject != gameObject || (MessageTarget != null && !MessageTarget.activeSelf)) {
			return;
		}
		if (MessageTarget == null) {
			GameLog.error("ScrollSlider has a null MessageTarget!");
			return;
		}
		if (string.IsNullOrEmpty(OnSimpleTap)) {
			GameLog.error("ScrollSlider OnSimpleTap was not set in the inspector!");
			return;
		}
		MessageTarget.SendMessage(OnSimpleTap, gesture);
	}
		
	/// <summary>
	/// Uses the same filtering as EasyTouch_On_Drag and forwards a double tap.
	/// </summary>
	void EasyTouch_On_DoubleTap(Gesture gesture) {
		if (gesture.pickObject != gameObject || (MessageTarget != null && !MessageTarget.activeSelf)) {
			return;
		}
		if (MessageTarget == null) {
			GameLog.error("ScrollSlider has a null MessageTarget!");
			return;
		}			
		if (string.IsNullOrEmpty(OnDoubleTap)) {
			GameLog.error("ScrollSlider OnDoubleTap was not set in the inspector!");
			return;
		}
		MessageTarget.SendMessage(OnDoubleTap, gesture);
	}
}
