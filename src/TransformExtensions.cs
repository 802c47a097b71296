using UnityEngine;

/// <summary>
/// Moves a transform along one local axis, keeping the others.
/// </summary>
public static class TransformExtensions
{
	public static void setLocalX(this Transform transform, float newX)
	{
		Vector3 position = transform.localPosition;
		transform.localPosition = new Vector3(newX, position.y, position.z);
	}

	public static void setLocalY(this Transform transform, float newY)
	{
		Vector3 position = transform.localPosition;
		transform.localPosition = new Vector3(position.x, newY, position.z);
	}
}
