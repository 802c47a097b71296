/*
 * Shows a combatant's health and ward as two progress bars. Callers change CurrentValue, MaxValue
 * or TempCurrentValue, then call SyncValue or SyncTempValue, which set each bar to that value over
 * MaxValue. Init fills health and clears the ward before syncing both.
 */
using UnityEngine;

/// <summary>
/// A combatant's bar over the board: health in CurrentValue/MaxValue, the ward in
/// TempCurrentValue. Values change first and show when synced.
/// </summary>
public class HealthBar : MonoBehaviour
{
	public static Color OFFENSE_COLOR = new Color(0.2f, 0.8f, 0.2f);
	public static Color DEFENSE_COLOR = new Color(0.85f, 0.15f, 0.15f);
	public static Color ABILITY_COLOR = new Color(1f, 0.8f, 0.1f);
	public static Color WARD_COLOR = new Color(0.3f, 0.5f, 1f);

	public UIProgressBar Bar;
	public UIProgressBar WardBar;
	public UILabel Label;
	public GameObject LabelRoot;
	public GameObject WardRoot;
	public GameObject WardEffect;
	public Vector3 Offset;

	public float CurrentValue;
	public float MaxValue;
	public int TempCurrentValue;

	public void Init(float maxHp)
	{
		this.MaxValue = maxHp;
		this.CurrentValue = maxHp;
		this.TempCurrentValue = 0;
		this.WardEffect.SetActive(false);
		this.SyncValue();
		this.SyncTempValue();
	}

	public void SetColor(Color color)
	{
		if (this.Bar.foregroundWidget != null)
		{
			this.Bar.foregroundWidget.color = color;
		}
	}

	public void Show()
	{
		this.gameObject.SetActive(true);
	}

	public void SyncValue()
	{
		// A MaxValue of zero or less shows an empty bar rather than dividing by it.
		this.Bar.value = this.MaxValue > 0 ? this.CurrentValue / this.MaxValue : 0;
		this.Bar.SyncDisplayValue();
	}

	public void SyncTempValue()
	{
		// The int ward divided by the float MaxValue keeps the fraction, so a ward of 50 with
		// MaxValue 200 fills 0.25 of the bar.
		this.WardBar.value = this.MaxValue > 0 ? this.TempCurrentValue / this.MaxValue : 0;
		this.WardBar.SyncDisplayValue();
	}
}
