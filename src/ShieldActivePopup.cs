/*
 * Popup shown while a shield is active. Setup fills in localized text and signals readiness,
 * OnAttack opens the army selection popup and then closes this one, and OnCancel only closes.
 */
using UnityEngine;

public class ShieldActivePopup : PopupBehavior {
	
	public UILabel Title;
	public UILabel TimeLeft;
	public UILabel Body;
	
	private string opponentId = null;
	
	public void Setup(string oppId = null) 
	{
		opponentId = oppId;
		Title.text = JB.Loc("shield_active_title");
		Body.text = JB.Loc("shield_active_body");

		ServiceLocator.UIManager.OnPopupReady(this);
	}

	public void OnAttack() 
	{
		AttackPopup popup = ServiceLocator.UIManager.OpenPopupImmediate<AttackPopup>("PVPChooseArmyPopupNew", true, true);
		popup.Setup();

		Close();
	}
	
	public void OnCancel() 
	{
		Close();
	}
}
