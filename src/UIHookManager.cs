using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs scripted UI sequences (tutorial steps) one at a time: a queued script becomes current
/// when none is running and shows the first hook of its UIHookComponent; the UI pumps the current
/// one when its step is done, which shows the next hook, or after the last ends the script (its
/// OnScriptComplete triggers run) and starts the next.
/// </summary>
public class UIHookManager
{
	public string currentScriptEtID = string.Empty;
	private Queue<string> queue = new Queue<string>();
	private UIHookElement[] hooks = new UIHookElement[0];
	private int hookIndex;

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
		if (this.IsRunningHook() && ++this.hookIndex < this.hooks.Length)
		{
			this.RunHook(this.hooks[this.hookIndex]);
			return;
		}
		GameObject ended = this.IsRunningHook() ? ServiceLocator.EntityTemplates.getEntityTemplateByName(this.currentScriptEtID) : null;
		this.currentScriptEtID = this.queue.Count > 0 ? this.queue.Dequeue() : string.Empty;
		GameObject script = this.IsRunningHook() ? ServiceLocator.EntityTemplates.getEntityTemplateByName(this.currentScriptEtID) : null;
		UIHookComponent hookData = script != null ? script.GetComponent<UIHookComponent>() : null;
		this.hooks = hookData != null && hookData.UIHooks != null ? hookData.UIHooks : new UIHookElement[0];
		this.hookIndex = 0;
		if (ended != null)
		{
			ServiceLocator.TriggerManager.HandleTrigger(ended, TriggerComponent.TRIGGER_ON_SCRIPT_COMPLETE);
		}
		if (this.hooks.Length > 0)
		{
			this.RunHook(this.hooks[0]);
		}
	}

	/// <summary>
	/// HookTarget says what happens to the UI that HookType names (a fixture's template, or a text
	/// key); a hook that skips on TimerComplete moves on by itself after HookDelay seconds.
	/// </summary>
	private void RunHook(UIHookElement hook)
	{
		MapScene town = ServiceLocator.SceneManager.GetActiveScene() as MapScene;
		switch (hook.HookTarget)
		{
			case UIHookComponent.CLOSE_ALL_POPUPS:
				ServiceLocator.UIManager.CloseAllPopups(true);
				break;
			case UIHookComponent.DISPLAY_UI_HINT:
				ServiceLocator.UIManager.TownHUD.ShowHUDTip(hook.HookType);
				break;
			case UIHookComponent.FLYUP_TEXT:
				ServiceLocator.UIManager.ShowFlyupText(JB.Loc(hook.HookType));
				break;
			case UIHookComponent.SELECT_FIXTURE:
			case UIHookComponent.FOCUS_FIXTURE:
			case UIHookComponent.SPOTLIGHT_FIXTURE:
			case UIHookComponent.SPOTLIGHT_FOCUS_FIXTURE:
				InteractionController fixture = town != null ? town.FixtureControllers.Find(ic => ic.EntityTemplateId == hook.HookType) : null;
				if (fixture != null)
				{
					town.SelectFixture(fixture);
				}
				break;
		}
		if (hook.HookSkipTarget == UIHookComponent.SKIP_TIMER_COMPLETE)
		{
			string script = this.currentScriptEtID;
			int index = this.hookIndex;
			MonoBehaviorExtensions.SetTimeout(ServiceLocator.CoroutineEngine, (float)hook.HookDelay, () =>
			{
				if (this.currentScriptEtID == script && this.hookIndex == index)
				{
					this.PumpScriptedUI();
				}
			});
		}
	}
}
