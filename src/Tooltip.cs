using UnityEngine;

/// <summary>
/// A hint bubble; the HUD fills its Text and shows or hides it.
/// </summary>
public class Tooltip : MonoBehaviour
{
	public UILabel Text;
}
