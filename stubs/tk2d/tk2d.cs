// Stand-in for the 2D Toolkit package: the cameras, sprites, buttons and text meshes that the game
// looks up; they keep their values and draw nothing.
using System;
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public bool DoSmoothing;
	public float ZoomFactor = 1f;
	public float zoomScale = 1f;
}

public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = Color.white;
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dButton : MonoBehaviour
{
	public event Action<tk2dButton> ButtonPressedEvent;

	/// <summary>What a press on the button does: its listeners hear of it.</summary>
	public void OnClick()
	{
		if (ButtonPressedEvent != null)
		{
			ButtonPressedEvent(this);
		}
	}
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;

	public void Commit()
	{
	}
}

public class tk2dUIManager : MonoBehaviour
{
	public Camera UICamera;
}
