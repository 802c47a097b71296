/*
 * Plays a short floating text. A fade-in tween and a move tween start together, and the text holds
 * for HangTime seconds after the fade-in finishes. Then the fade-in tween plays backwards to fade
 * it out. When the fade-out finishes, the object goes back to its pool if it has a
 * PrefabTagBehavior, otherwise it is destroyed, and the optional callback runs.
 */
using System;
using UnityEngine;

public class MiniFlyupTextBehavior : MonoBehaviour
{
    public UILabel Text;
    public TweenAlpha FadeIn;
    public TweenPosition Flyup;

    /// <summary>
    /// NonSerialized, so the prefab cannot override it; it starts at 0.4 seconds unless code
    /// changes it.
    /// </summary>
    [NonSerialized]
    public float HangTime = 0.4f;

    private EventDelegate.Callback onFinishedCallback;

    public void Init(string text, Color color, EventDelegate.Callback callback = null)
    {
        Text.text = text;
        Text.color = color;

        onFinishedCallback = callback;

        Start();
    }

    public void Init(EventDelegate.Callback callback = null)
    {
        onFinishedCallback = callback;

        Start();
    }

    public void Start()
    {
        FadeIn.SetOnFinished(OnFadeInFinished);
        FadeIn.ResetToBeginning();
        FadeIn.Play();

        Flyup.ResetToBeginning();
        Flyup.Play();
    }

    public void OnFadeInFinished()
    {
        this.SetTimeout(HangTime, FadeOut);
    }

    public void FadeOut()
    {
        // Swaps the finish handler so that reversing the same tween ends in OnFinished instead of
        // starting another hang.
        FadeIn.SetOnFinished(OnFinished);
        FadeIn.PlayReverse();
    }

    public void OnFinished()
    {
        if (gameObject.HasComponent<PrefabTagBehavior>())
        {
            gameObject.ReturnToPool();
        }
        else
        {
            Destroy(gameObject);
        }

        if (onFinishedCallback != null)
        {
            onFinishedCallback();
            // Cleared so the callback cannot run twice, for example when a pooled object is reused
            // without a new callback.
            onFinishedCallback = null;
        }
    }
}
