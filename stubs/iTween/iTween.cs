// Stand-in for iTween: a tween component on the target that moves, scales or rotates it (or runs a
// value through "onupdate") to the target value over "time" after "delay", then sends
// "oncomplete" to "oncompletetarget" (or the object). Ease types are accepted; the path is linear.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { easeInQuad, easeOutQuad, easeInQuint, linear, easeInBack }

	private static readonly List<iTween> running = new List<iTween>();
	private string type;
	private Hashtable args;
	private string tweenName;
	private float time;
	private float delay;
	private float elapsed;
	private bool started;
	private bool local;
	private object from;
	private object to;
	private Vector3 shakeOrigin;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable ht = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) ht[args[i].ToString().ToLowerInvariant()] = args[i + 1];
		return ht;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale"); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate"); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value"); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, "shake"); }

	public static void Stop(GameObject target)
	{
		foreach (iTween t in running.ToArray()) if (t.gameObject == target) t.Finish(false);
	}

	public static void StopByName(string name)
	{
		foreach (iTween t in running.ToArray()) if (t.tweenName == name) t.Finish(false);
	}

	public static void StopByName(GameObject target, string name)
	{
		foreach (iTween t in running.ToArray()) if (t.gameObject == target && t.tweenName == name) t.Finish(false);
	}

	private static void Launch(GameObject target, Hashtable raw, string type)
	{
		if (target == null) return;
		Hashtable args = new Hashtable();
		foreach (DictionaryEntry e in raw) args[e.Key.ToString().ToLowerInvariant()] = e.Value;
		iTween t = target.AddComponent<iTween>();
		t.type = type;
		t.args = args;
		t.tweenName = args["name"] as string;
		t.time = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
		t.delay = args.ContainsKey("delay") ? System.Convert.ToSingle(args["delay"]) : 0f;
		t.local = args.ContainsKey("islocal") && (bool)args["islocal"];
		running.Add(t);
	}

	void Update()
	{
		if (this.type == null) return;
		this.elapsed += Time.deltaTime;
		if (this.elapsed < this.delay) return;
		// onstart is never sent and looptype is ignored in this stub, unlike iTween, which sends
		// onstart when a tween begins and repeats or ping-pongs a tween that sets looptype.
		if (!this.started) this.Begin();
		float f = this.time > 0f ? Mathf.Clamp01((this.elapsed - this.delay) / this.time) : 1f;
		this.Apply(f);
		if (f >= 1f) this.Finish(true);
	}

	// The start values are read when the delay is over; an older tween of the same kind on the
	// object stops, as iTween's conflict check does.
	private void Begin()
	{
		this.started = true;
		foreach (iTween t in running.ToArray())
		{
			if (t != this && t.started && t.gameObject == this.gameObject && t.type == this.type) t.Finish(false);
		}
		Transform tr = this.transform;
		switch (this.type)
		{
			case "move":
				Vector3 pos = this.local ? tr.localPosition : tr.position;
				this.from = pos;
				if (this.args.ContainsKey("position")) pos = this.args["position"] is Transform ? ((Transform)this.args["position"]).position : (Vector3)this.args["position"];
				else if (this.args["path"] is Vector3[]) { Vector3[] path = (Vector3[])this.args["path"]; pos = path[path.Length - 1]; }
				if (this.args.ContainsKey("x")) pos.x = System.Convert.ToSingle(this.args["x"]);
				if (this.args.ContainsKey("y")) pos.y = System.Convert.ToSingle(this.args["y"]);
				if (this.args.ContainsKey("z")) pos.z = System.Convert.ToSingle(this.args["z"]);
				this.to = pos;
				if (!this.args.ContainsKey("time") && this.args.ContainsKey("speed"))
				{
					this.time = Vector3.Distance((Vector3)this.from, pos) / System.Convert.ToSingle(this.args["speed"]);
				}
				break;
			case "scale":
				this.from = tr.localScale;
				this.to = this.args["scale"] is Transform ? ((Transform)this.args["scale"]).localScale : (Vector3)this.args["scale"];
				break;
			case "rotate":
				this.from = this.local ? tr.localEulerAngles : tr.eulerAngles;
				this.to = (Vector3)this.args["rotation"];
				break;
			case "value":
				this.from = this.args["from"];
				this.to = this.args["to"];
				break;
			case "shake":
				this.shakeOrigin = tr.localPosition;
				break;
		}
	}

	private void Apply(float f)
	{
		Transform tr = this.transform;
		switch (this.type)
		{
			case "move":
				Vector3 p = Vector3.Lerp((Vector3)this.from, (Vector3)this.to, f);
				if (this.local) tr.localPosition = p; else tr.position = p;
				break;
			case "scale":
				tr.localScale = Vector3.Lerp((Vector3)this.from, (Vector3)this.to, f);
				break;
			case "rotate":
				Quaternion q = Quaternion.Euler(Vector3.Lerp((Vector3)this.from, (Vector3)this.to, f));
				if (this.local) tr.localRotation = q; else tr.rotation = q;
				break;
			case "value":
				// onupdate goes out only for value tweens in this stub, unlike iTween, which also
				// calls onupdate each frame for move, scale and rotate tweens.
				this.Send("onupdate", this.Value(f));
				break;
			case "shake":
				Vector3 a = this.args.ContainsKey("amount") ? (Vector3)this.args["amount"] : Vector3.zero;
				tr.localPosition = f >= 1f ? this.shakeOrigin : this.shakeOrigin + Vector3.Scale(a, new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f))) * (1f - f);
				break;
		}
	}

	private object Value(float f)
	{
		if (this.from is Color) return Color.Lerp((Color)this.from, (Color)this.to, f);
		if (this.from is Vector3) return Vector3.Lerp((Vector3)this.from, (Vector3)this.to, f);
		if (this.from is Vector2) return Vector2.Lerp((Vector2)this.from, (Vector2)this.to, f);
		return Mathf.Lerp(System.Convert.ToSingle(this.from), System.Convert.ToSingle(this.to), f);
	}

	private void Send(string key, object value)
	{
		string method = this.args[key] as string;
		if (string.IsNullOrEmpty(method)) return;
		GameObject target = this.args[key + "target"] as GameObject ?? this.gameObject;
		if (target != null) target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
	}

	void OnDestroy() { running.Remove(this); }

	private void Finish(bool complete)
	{
		running.Remove(this);
		this.type = null;
		Destroy(this);
		if (complete) this.Send("oncomplete", this.args["oncompleteparams"]);
	}
}
