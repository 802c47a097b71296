/*
 * Runs a TimeoutHandler once later, after a delay or at the end of the frame, by starting a
 * coroutine on the given MonoBehaviour.
 */
using UnityEngine;
using System.Collections;

public static class MonoBehaviorExtensions
{
	/**
	 * Sets a timeout for a certain amount of time.
	 */
	public static void SetTimeout(this MonoBehaviour mb, float delay, TimeoutHandler callback)
	{
		// WaitForSeconds uses scaled time, and the callback never runs if the MonoBehaviour's
		// coroutines stop first.
		mb.StartCoroutine(Delay(delay, callback));
	}
	
	public static void WaitTillEndOfFrame(this MonoBehaviour mb, TimeoutHandler callback)
	{
		mb.StartCoroutine(DelayTillEndOfFrame(callback));
	}
	
	public static IEnumerator DelayTillEndOfFrame(TimeoutHandler callback)
    {
        yield return new WaitForEndOfFrame();
        callback();
    }
	
	public static IEnumerator Delay(float delay, TimeoutHandler callback)
	{
		yield return new WaitForSeconds(delay);
		callback();
	}
}
