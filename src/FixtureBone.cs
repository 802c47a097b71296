using UnityEngine;

/// <summary>
/// A named point on a building's art (where its health bar or effects sit), as an offset from
/// the building's position.
/// </summary>
public class FixtureBone
{
	public string Name;
	public float X;
	public float Y;

	public Vector3 Offset { get { return new Vector3(this.X, this.Y, 0f); } }
}
