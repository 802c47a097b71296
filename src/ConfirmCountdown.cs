using System;
using UnityEngine;

/// <summary>
/// Keeps a confirm popup's confirm (right) button asleep for some seconds, counting down on its
/// label (UIManager.TimedConfirm); a tap after that runs the confirmation.
/// </summary>
public class ConfirmCountdown : MonoBehaviour
{
	private OneButtonPopup popup;
	private string confirmText;
	private float wakeTime;
	private Action onConfirmed;

	public void Init(OneButtonPopup popup, int seconds, Action onConfirmed)
	{
		this.popup = popup;
		this.confirmText = popup.RightText.text;
		this.wakeTime = Time.time + seconds;
		this.onConfirmed = onConfirmed;
		this.Update();
	}

	public bool IsAwake
	{
		get { return Time.time >= this.wakeTime; }
	}

	private void Update()
	{
		int left = Mathf.CeilToInt(this.wakeTime - Time.time);
		UIButton button = this.popup.RightButton.GetComponent<UIButton>();
		if (button != null)
		{
			button.isEnabled = left <= 0;
		}
		this.popup.RightText.text = left > 0 ? this.confirmText + " (" + left + ")" : this.confirmText;
	}

	// A tap before the button wakes only closes the popup.
	public void Confirm()
	{
		if (this.IsAwake && this.onConfirmed != null)
		{
			this.onConfirmed();
		}
	}
}
