// Stand-in for the EasyTouch package: the touch events the game listens to. Nothing raises them
// but a caller (the host's taps, or a test) through Raise.
using System;
using UnityEngine;

public class Gesture
{
	public GameObject pickObject;
}

public class EasyTouch : MonoBehaviour
{
	public static EasyTouch instance;

	public static Action<Gesture> On_SimpleTap;
	public static Action<Gesture> On_DoubleTap;
	public static Action<Gesture> On_TouchStart;
	public static Action<Gesture> On_TouchDown;
	public static Action<Gesture> On_TouchUp;
	public static Action<Gesture> On_Drag;
	public static Action<Gesture> On_DragStart;
	public static Action<Gesture> On_DragEnd;

	private void Awake()
	{
		instance = this;
	}

	public void InitEasyTouch()
	{
	}
}
