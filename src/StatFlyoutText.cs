/*
 * Floats a label 50 units upward while fading its panel from opaque to clear, then destroys the
 * object. Both tweens wait 0.45 seconds, and the 0.8-second fade ends well before the 1.5-second
 * move that triggers destruction.
 */
using UnityEngine;

public class StatFlyoutText : MonoBehaviour
{
	protected UIPanel panel;
	
	public UILabel Label;
			
	public void Play()
	{
		// Play must run before UpdateAlpha is called, since the panel is only looked up here.
		panel = gameObject.GetComponent<UIPanel>();
		Vector3 targetPos = new Vector3(gameObject.transform.position.x,gameObject.transform.position.y+50,gameObject.transform.position.z);
		iTween.MoveTo(gameObject, iTween.Hash(
			"time",1.5f,
			"delay",.45f,
			"position",targetPos,
			"easetype","easeInQuint",
			"oncomplete","finish"
			));
		
		iTween.ValueTo(gameObject, iTween.Hash(
			"from",1f,
			"to",0f,
			"time",0.8f,
			"delay",0.45f,
			"onupdate","UpdateAlpha"
			));
	}
	
	public void UpdateAlpha(float newValue)
	{
		panel.alpha = newValue;
	}
	
	public void finish()
	{
		Destroy(gameObject);
	}
}
