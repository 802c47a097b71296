using UnityEngine;

/// <summary>
/// Moves a transform along one local axis, keeping the others.
/// </summary>
public static class TransformExtensions
{
	public static void setLocalX(this Transform t, float newX)
	{
		Vector3 p = t.localPosition;
		t.localPosition = new Vector3(newX, p.y, p.z);
	}

	public static void setLocalY(this Transform t, float newY)
	{
		Vector3 p = t.localPosition;
		t.localPosition = new Vector3(p.x, newY, p.z);
	}
}
