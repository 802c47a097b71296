/*
 * Static helpers that start common UI animations on a GameObject. Pulse, Slam, Move, Scale and
 * Rotate build iTween argument tables with a delay, a time, a target value and optional easing.
 * When a completion target is given, they add oncompletetarget and oncomplete so that iTween sends
 * that message name to the target. FadeIn, FadeOut and PopIn instead add TweenAlpha and TweenScale
 * components to the object. PopIn chains a scale-up and a scale-down through finished callbacks.
 */
using System.Collections;
using UnityEngine;

public class TweenUtil {

    // POP ANIMATION
    public static void Pulse(GameObject go, float scale = 1.2f, float speed = 0.25f, float delay = 0f, string text = null, GameObject onCompleteTarget = null, string onCompleteMessage = null, GameObject onApexTarget = null, string onApexMessage = null) {
        // Recorded before any tween starts, so the second stage returns to the scale the object
        // had when Pulse was called.
        Vector3 restScale = go.transform.localScale;

        Hashtable popHash = iTween.Hash("delay", delay, "time", speed, "easetype", iTween.EaseType.easeInBack, "scale", new Vector3(scale, scale, scale));
        // The apex callback is attached to the scale-up tween, so it fires at the peak, while
        // onCompleteTarget goes on the scale-down tween.
        if (onApexTarget != null) {
            popHash.Add("oncompletetarget", onApexTarget);
            popHash.Add("oncomplete", onApexMessage);
        }
        iTween.ScaleTo(go, popHash);

        // The timeout uses speed alone, so the text changes speed seconds after the call, which
        // with a delay of 0 is the peak of the pop.
        if (text != null && go.HasComponent<UILabel>()) {
            MonoBehaviorExtensions.SetTimeout(ServiceLocator.CoroutineEngine,
                speed
                ,
                new TimeoutHandler(delegate {
                    go.GetComponent<UILabel>().text = text;
                })
            );
        }

        // The scale-down starts when the pop ends. For example, delay 0.1 and speed 0.25 scale
        // back from 0.35 s to 0.6 s.
        Hashtable backHash = iTween.Hash("delay", speed + delay, "time", speed, "scale", restScale);
        if (onCompleteTarget != null) {
            backHash.Add("oncompletetarget", onCompleteTarget);
            backHash.Add("oncomplete", onCompleteMessage);
        }
        iTween.ScaleTo(go, backHash);
    }

    public static void Slam(GameObject go, float scale = 5f, float speed = 0.15f, float delay = 0f, GameObject onCompleteTarget = null, string onCompleteMessage = null) {
        Vector3 restScale = go.transform.localScale;
        // Jumps straight to the large scale, then tweens down to the recorded rest scale.
        go.transform.localScale = new Vector3(scale, scale, scale);

        Hashtable popHash = iTween.Hash("delay", delay, "time", speed, "scale", restScale);
        if (onCompleteTarget != null) {
            popHash.Add("oncompletetarget", onCompleteTarget);
            popHash.Add("oncomplete", onCompleteMessage);
        }
        iTween.ScaleTo(go, popHash);
    }

    // MOVE ANIMATION
    public static void Move(GameObject go, Vector3 position, float speed = 0.15f, iTween.EaseType easeType = iTween.EaseType.linear, float delay = 0f, GameObject onCompleteTarget = null, string onCompleteMessage = null) {
        // islocal makes the position relative to the parent.
        Hashtable popHash = iTween.Hash("delay", delay, "time", speed, "position", position, "islocal", true, "easetype", easeType);
        if (onCompleteTarget != null) {
            popHash.Add("oncompletetarget", onCompleteTarget);
            popHash.Add("oncomplete", onCompleteMessage);
        }
        iTween.MoveTo(go, popHash);
    }

    // SCALE ANIMATION
    public static void Scale(GameObject go, float scale, float speed = 0.15f, float delay = 0f, GameObject onCompleteTarget = null, string onCompleteMessage = null) {
        // Passes a uniform Vector3, as other helpers do.
        Hashtable scaleHash = iTween.Hash("delay", delay, "time", speed, "scale", new Vector3(scale, scale, scale));
        if (onCompleteTarget != null) {
            scaleHash.Add("oncompletetarget", onCompleteTarget);
            scaleHash.Add("oncomplete", onCompleteMessage);
        }

        iTween.ScaleTo(go, scaleHash);
    }

    // ROTATE ANIMATION
    public static void Rotate(GameObject go, Vector3 rotation, float speed = 0.15f, float delay = 0f, GameObject onCompleteTarget = null, string onCompleteMessage = null) {
        Hashtable rotateHash = iTween.Hash("delay", delay, "time", speed, "rotation", rotation);
        if (onCompleteTarget != null) {
            rotateHash.Add("oncompletetarget", onCompleteTarget);
            rotateHash.Add("oncomplete", onCompleteMessage);
        }
        iTween.RotateTo(go, rotateHash);
    }
    
    public static void FadeIn(GameObject go, float speed = 0.25f, float delay = 0f, EventDelegate.Callback onFinished = null) {
        // Any existing TweenAlpha is destroyed before a fresh one is added. Destroy is deferred to
        // the end of the frame, so both components exist briefly.
        GameObject.Destroy(go.GetComponent<TweenAlpha>());
        TweenAlpha alpha = go.AddComponent<TweenAlpha>();
        alpha.from = 0f;
        alpha.to = 1f;
        alpha.duration = speed;
        alpha.delay = delay;
        if (onFinished != null) {
            alpha.SetOnFinished(onFinished);
        }
        alpha.PlayForward();
    }

    public static void FadeOut(GameObject go, float speed = 0.25f, float delay = 0f, EventDelegate.Callback onFinished = null) {
        // Same replacement of TweenAlpha as FadeIn, but with from and to swapped.
        GameObject.Destroy(go.GetComponent<TweenAlpha>());
        TweenAlpha alpha = go.AddComponent<TweenAlpha>();
        alpha.from = 1f;
        alpha.to = 0f;
        alpha.duration = speed;
        alpha.delay = delay;
        if (onFinished != null) {
            alpha.SetOnFinished(onFinished);
        }
        alpha.PlayForward();
    }

    public static void PopIn(GameObject go, float delay = 0) {
        // Fades in over 0.15 s straight away. The delay applies only to the scale tween.
        FadeIn(go, 0.15f);

        UIButtonScale buttonScale = go.GetComponent<UIButtonScale>();
        // UIButtonScale is turned off for the animation and turned back on at the end, since both
        // drive the object's scale.
        if (buttonScale != null) buttonScale.enabled = false;

        TweenScale scale = go.AddComponent<TweenScale>();
        scale.from = new Vector3(0.95f, 0.95f, 0.95f);
        scale.to = new Vector3(1.05f, 1.05f, 1.05f);
        scale.duration = 0.2f;
        scale.delay = delay;
        scale.method = UITweener.Method.EaseOut;
        scale.PlayForward();
        // Second stage: with from set to 1, PlayReverse takes the scale from 1.05 back to 1 over
        // 0.1 s.
        scale.SetOnFinished(() => {
            scale.from = Vector3.one;
            scale.duration = 0.1f;
            scale.method = UITweener.Method.EaseInOut;
            scale.PlayReverse();
            // SetOnFinished replaces the earlier callback, so the last stage removes the
            // TweenScale component and restores UIButtonScale.
            scale.SetOnFinished(() => {
                GameObject.Destroy(scale);
                if (buttonScale != null) buttonScale.enabled = true;
            });
        });
    }
}
