using System.Collections.Generic;

/// <summary>
/// Runs scripted UI sequences (tutorial steps) one at a time: a queued script becomes current
/// when none is running; the UI pumps the current one when its step is done, which starts the
/// next.
/// </summary>
public class UIHookManager
{
	public string currentScriptEtID = string.Empty;
	private Queue<string> queue = new Queue<string>();

	public string CurrentScriptEtID { get { return this.currentScriptEtID; } }

	public bool IsRunningHook()
	{
		return !string.IsNullOrEmpty(this.currentScriptEtID);
	}

	/// <summary>
	/// A deep link jumps the queue and replaces the running script.
	/// </summary>
	public void QueueHooks(string scriptEtId, bool deepLink = false)
	{
		if (deepLink)
		{
			this.queue.Clear();
			this.currentScriptEtID = string.Empty;
		}
		this.queue.Enqueue(scriptEtId);
		if (!this.IsRunningHook())
		{
			this.PumpScriptedUI();
		}
	}

	public void PumpScriptedUI()
	{
		this.currentScriptEtID = this.queue.Count > 0 ? this.queue.Dequeue() : string.Empty;
	}
}
