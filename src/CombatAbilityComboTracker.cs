/*
 * Counts rapid ability use across all buttons in static state. Each fire within ComboChainTime of
 * the previous one advances the chain, plays a numbered sound and shows the combo on the firing
 * button. Reaching MAX_COMBO resets the count.
 */
using UnityEngine;

public class CombatAbilityComboTracker
{
	public const int MAX_COMBO = 5;
	
	protected static int comboCounter = 0;
	protected static float lastAbilityTime;
	protected static CombatAbilityButton lastButton;
	
	public static void Reset() {
		comboCounter = 0;
	}
	
	public static void OnAbilityFired(CombatAbilityButton button) {
		
		if (lastButton != null) {
			lastButton.HideCombo();
		}
		lastButton = button;
		
		float deltaTime = Time.realtimeSinceStartup - lastAbilityTime;
		
		
		// With counter 1 and a short gap, the count becomes 2, sound suffix 2 plays and
		// ShowCombo(2) runs.
		if (comboCounter == 0 || deltaTime > MasterTuningComponent.Instance.ComboChainTime) {
			//new chain please
			comboCounter = 1;
		} else {
			comboCounter ++;
			
			ServiceLocator.SoundManager.PlayClip( "GM_ability_use_multiplier_01_0" + comboCounter);
			
			button.ShowCombo(comboCounter);
			
			//if it is the last step, reset
			if (comboCounter == MAX_COMBO) {
				Reset();
			}
		}
		
		lastAbilityTime = Time.realtimeSinceStartup;
	}
}
