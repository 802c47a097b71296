using UnityEngine;

/// <summary>
/// A message that rises over the HUD, fades out and goes (UIManager.ShowFlyupText).
/// </summary>
public class FlyupTextBehavior : MonoBehaviour
{
	public static readonly Color DEFAULT = Color.white;
	public static readonly Color ERROR = new Color(1f, 0.27f, 0.2f, 1f);
	public static readonly Color GOLD = new Color(1f, 0.84f, 0.1f, 1f);

	public const float RISE = 120f;
	public const float DURATION = 1.5f;
	public const float HOLD = 0.75f;

	public UILabel Text;

	public void Init(string text, Color color)
	{
		Text.text = text;
		Text.color = color;

		TweenPosition rise = gameObject.AddComponent<TweenPosition>();
		rise.from = transform.localPosition;
		rise.to = rise.from + new Vector3(0f, RISE, 0f);
		rise.duration = DURATION;
		rise.method = UITweener.Method.EaseOut;
		rise.PlayForward();

		// Holds, then fades; the flyup goes with the fade.
		TweenAlpha fade = Text.gameObject.AddComponent<TweenAlpha>();
		fade.from = 1f;
		fade.to = 0f;
		fade.delay = HOLD;
		fade.duration = DURATION - HOLD;
		fade.SetOnFinished(() => Destroy(gameObject));
		fade.PlayForward();
	}
}
