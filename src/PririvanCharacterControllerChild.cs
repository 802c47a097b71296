using UnityEngine;

/// <summary>
/// Keeps an effect on a bone of its parent's character. OnlyTrackPosition leaves the bone's
/// rotation out; the stand-in skeleton's bones have positions only.
/// </summary>
public class PririvanCharacterControllerChild : MonoBehaviour
{
	public string BoneID;
	public bool OnlyTrackPosition;

	void LateUpdate()
	{
		Transform parent = this.transform.parent;
		PririvanCharacterController controller = parent != null ? parent.GetComponent<PririvanCharacterController>() : null;
		if (controller != null && !string.IsNullOrEmpty(this.BoneID))
		{
			this.transform.localPosition = controller.GetWorldPosition(this.BoneID);
		}
	}
}
