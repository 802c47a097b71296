using UnityEngine;

/// <summary>
/// Offers to finish something now for gems: the title, the text, the time left and its gem price.
/// Confirming calls the method of the target that asked.
/// </summary>
public class RushPopup : PopupBehavior
{
	public UILabel TitleLabel;
	public UILabel BodyLabel;
	public UILabel TimeLabel;
	public UILabel CostLabel;
	public UILabel ButtonLabel;

	protected MonoBehaviour target;
	protected string method;

	public void Setup(string title, string body, string button, MonoBehaviour callbackTarget, string callbackMethod, int secondsLeft, RequirementCollection requirements)
	{
		this.target = callbackTarget;
		this.method = callbackMethod;
		this.TitleLabel.text = title;
		this.BodyLabel.text = body;
		this.ButtonLabel.text = button;
		this.TimeLabel.text = Util.FormatTime(secondsLeft);
		this.CostLabel.text = ServiceLocator.PremiumCurrencyManager.GetGemCostForResource(RushUtil.TIME_RESOURCE, secondsLeft).ToString("N0");
		ServiceLocator.UIManager.OnPopupReady(this);
	}

	// The target hears of it first, so the popups behind see what the rush did as this one closes.
	public void OnConfirm()
	{
		if (this.target != null)
		{
			this.target.SendMessage(this.method);
		}
		this.Close();
	}
}
