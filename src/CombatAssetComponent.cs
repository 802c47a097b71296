using UnityEngine;

/// <summary>
/// Places a combat effect: at a position plus its own offset, mirrored for a combatant that
/// faces left.
/// </summary>
public class CombatAssetComponent : MonoBehaviour
{
	public Vector3 Offset;
	private Vector3 scale;

	public void Setup()
	{
		this.scale = this.transform.localScale;
	}

	public void Refresh(Vector3 pos, bool invert)
	{
		Vector3 offset = this.Offset;
		Vector3 scale = this.scale;
		if (invert)
		{
			offset.x = -offset.x;
			scale.x = -scale.x;
		}
		this.transform.localScale = scale;
		this.transform.position = pos + offset;
	}
}
