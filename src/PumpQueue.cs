/*
 * Runs a list of queued steps one after another, with Interval seconds between steps: tweens,
 * fly-up text, activation, callbacks and waits. Each Add method stores a step as a Hashtable keyed
 * by field name. Start, after an optional Delay, calls PumpNext, which removes the first step and
 * runs it. It then schedules the next step through the coroutine engine's SetTimeout or through a
 * direct recursive call. On an empty list it calls OnComplete, after PostDelay if set, which marks
 * IsComplete and fires OnCompleteCallback once. Stop and Resume halt and restart the run between
 * steps through stopFlag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class PumpQueue
{
	public enum Action{ MiniFlyupText, Pulse, Slam, SetActive, Move, Scale, Pause, Callback, Show, }

	public TimeoutHandler OnCompleteCallback;

	public float Interval;
	public float Delay;
	public float PostDelay;
	public bool IsComplete;

	public bool IsStarted;

	protected List<Hashtable> queue;
	protected bool stopFlag;
	/// <summary>
	/// True while a Delay or a between-step timeout is pending. Resume then leaves restarting to
	/// PumpAfterTimeout, which calls PumpNext itself.
	/// </summary>
	private bool waitingTimeout;

	public PumpQueue()
	{
		Interval = 0;
		Delay = 0;
		PostDelay = 0;
		IsStarted = false;
		IsComplete = false;
		queue = new List<Hashtable>();
		stopFlag = false;
	}

	public int Length
	{
		get { return queue.Count; }
	}

	public bool IsPaused {
		get { return IsStarted && stopFlag; }
	}

	public bool IsRunning {
		get { return IsStarted && !IsComplete && !stopFlag; }
	}

	public void Start()
	{
		IsStarted = true;
		IsComplete = false;
		stopFlag = false;
		if (Delay > 0)
		{
			waitingTimeout = true;
			ServiceLocator.CoroutineEngine.SetTimeout(Delay, PumpAfterTimeout);
		}
		else
		{
			PumpNext();
		}
	}

	public void Stop()
	{
		stopFlag = true;
	}

	public void Resume()
	{
		if (stopFlag)
		{
			stopFlag = false;
			if (!waitingTimeout)
			{
				PumpNext();
			}
		}
	}

	private void PumpAfterTimeout()
	{
		waitingTimeout = false;
		PumpNext();
	}

	public void Destroy()
	{
		// stopFlag makes the PumpNext of any pending timeout return at once, and the completion
		// callback is dropped.
		Stop();
		queue.Clear();
		this.OnCompleteCallback = null;
	}

	public void AddCallback(TimeoutHandler callback, GameObject gameObject = null)
	{
		Hashtable item = new Hashtable();
		item.Add("action", Action.Callback);
		item.Add("callback", callback);
		if(gameObject != null)
		{
			item.Add("gameObject", gameObject);
		}
		queue.Add(item);
	}
	
	public void AddShow(GameObject gameObject)
	{
		Hashtable item = new Hashtable();
		item.Add("action", Action.Show);
		item.Add("gameObject", gameObject);
		queue.Add(item);
	}
	
	public void AddPulse(GameObject gameObject, float scale = 1.2f, float speed = 0.25f, string text = null)
	{
		Hashtable item = new Hashtable();
		item.Add("action", Action.Pulse);
		item.Add("gameObject", gameObject);
		item.Add("scale", scale);
		item.Add("speed", speed);
		item.Add("text", text);
		queue.Add(item);
	}
		
	public void AddSlam(GameObject gameObject, float scale = 1.2f, float speed = 0.25f)
	{
		Hashtable item = new Hashtable();
		item.Add("action", Action.Slam);
		item.Add("gameObject", gameObject);
		item.Add("scale", scale);
		item.Add("speed", speed);
		queue.Add(item);
	}

	public void AddMove(GameObject gameObject, Vector3 position, float speed = 0.25f, iTween.EaseType easeType = iTween.EaseType.linear)
	{
		Hashtable item = new Hashtable();
		item.Add("action", Action.Move);
		item.Add("gameObject", gameObject);
		item.Add("position", position);
		item.Add("speed", speed);
		item.Add("easeType", easeType);
		queue.Add(item);
	}

	public void AddScale(GameObject gameObject, float scale, float speed = 0.25f)
	{
		Hashtable item = new Hashtable();
		item.Add("action", Action.Scale);
		item.Add("gameObject", gameObject);
		item.Add("scale", scale);
		item.Add("speed", speed);
		queue.Add(item);
	}

	public void AddMiniFlyupText(string text, GameObject parent, Vector3 position, Color color = default(Color), float offset = 100, float scale = 1f)
	{
		Hashtable item = new Hashtable();
		item.Add("action", Action.MiniFlyupText);
		item.Add("text", text);
		item.Add("parent", parent);
		item.Add("position", position);
		// default(Color) is transparent black (0,0,0,0), so passing exactly that color yields
		// green.
		item.Add("color", color == default(Color) ? Color.green : color);
		item.Add("offset", offset);
		item.Add("scale", scale);
		queue.Add(item);
	}

	public void AddSetActive(GameObject gameObject, bool active)
	{
		Hashtable item = new Hashtable();
		item.Add("action", Action.SetActive);
		item.Add("gameObject", gameObject);
		item.Add("active", active);
		queue.Add(item);
	}

	public void AddPause(float time)
	{
		// A zero pause would add no wait, so it is not queued.
		if (time == 0) return;

		Hashtable item = new Hashtable();
		item.Add("action", Action.Pause);
		item.Add("time", time);
		queue.Add(item);
	}

	public void PumpNext()
	{
		if (stopFlag) {
			return;
		}

		if (queue.Count > 0)
		{
			Hashtable currAction = queue[0];
			queue.RemoveAt(0);

			// Every step waits Interval afterwards unless it is a Pause, whose time replaces the
			// interval. With Interval 0.1 and the steps Pulse, Pause 0.5, Scale, the run is:
			// Pulse, wait 0.1, Pause, wait 0.5, Scale, wait 0.1, complete.
			float delay = Interval;
			// A destroyed Unity object compares equal to null, so steps whose parent or gameObject
			// is gone are skipped at once, without the interval.
			if ((currAction.ContainsKey("parent") && (GameObject)currAction["parent"] == null) || ((currAction.ContainsKey("gameObject") && (GameObject)currAction["gameObject"] == null)))
			{
				PumpNext();
				return;
			}

			GameObject gameObject = null;
			if(currAction.ContainsKey("gameObject"))
			{
				gameObject = (GameObject)currAction["gameObject"];
			}
			switch ((Action)currAction["action"])
			{
				case Action.MiniFlyupText:
					ServiceLocator.UIManager.ShowMiniFlyupText((string)currAction["text"], (Color)currAction["color"], (GameObject)currAction["parent"], (Vector3)currAction["position"], (float)currAction["offset"], (float)currAction["scale"]);
					break;

				case Action.Pulse:
					TweenUtil.Pulse((GameObject)currAction["gameObject"], (float)currAction["scale"], (float)currAction["speed"], 0, (string)currAction["text"]);
					break;

				case Action.Slam:
					TweenUtil.Slam((GameObject)currAction["gameObject"], (float)currAction["scale"], (float)currAction["speed"]);
					break;

				case Action.Move:
					TweenUtil.Move((GameObject)currAction["gameObject"], (Vector3)currAction["position"], (float)currAction["speed"], (iTween.EaseType)currAction["easeType"]);
					break;

				case Action.Scale:
					TweenUtil.Scale((GameObject)currAction["gameObject"], (float)currAction["scale"], (float)currAction["speed"]);
					break;

				case Action.SetActive:
					gameObject.SetActive((bool)currAction["active"]);
					break;
				case Action.Callback:
					TimeoutHandler callback = (TimeoutHandler)currAction["callback"];
					callback();
					break;

				case Action.Pause:
					delay = (float)currAction["time"];
					break;
				case Action.Show:
					gameObject.SetActive(true);
					if(gameObject.HasComponent<TweenAlpha>())
					{
						// A Show target with TweenAlpha continues the queue from its finish event
						// instead of after Interval.
						gameObject.GetComponent<TweenAlpha>().AddOnFinished(PumpNext);
						return;
					}
					break;
			}

			if (delay > 0)
			{
				waitingTimeout = true;
				ServiceLocator.CoroutineEngine.SetTimeout(delay, PumpAfterTimeout);
			}
			else
			{
				// With zero delay the next step runs by recursion in the same frame, so all such
				// steps run in one call chain.
				PumpNext();
			}
		}
		else
		{
			if(PostDelay > 0)
			{
				// PostDelay does not set waitingTimeout. If the queue is stopped when OnComplete
				// arrives, a later Resume reruns this empty-list path, PostDelay included.
				ServiceLocator.CoroutineEngine.SetTimeout(PostDelay, OnComplete);
			}
			else
			{
				OnComplete();
			}
		}
	}

	public void OnComplete()
	{
		// A queue that is stopped when completion arrives stays incomplete and keeps its callback.
		if (!stopFlag) {
			IsComplete = true;
			if(OnCompleteCallback != null)
			{
				TimeoutHandler callback = OnCompleteCallback;
				OnCompleteCallback = null;
				callback();
			}
		}
	}
}
