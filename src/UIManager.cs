using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens popups from their prefabs under the HUD's UI root, one at a time (QueuePopup waits for
/// the open ones to close), and shows flyup texts. Found as ServiceLocator.UIManager.
/// </summary>
public class UIManager : MonoBehaviour
{
	public const string FLYUP_PREFAB = "FlyupText";
	public const string MINI_FLYUP_PREFAB = "MiniFlyupText";
	public const int POPUP_DEPTH = 100;

	private readonly List<PopupBehavior> openPopups = new List<PopupBehavior>();
	private readonly List<PopupBehavior> queuedPopups = new List<PopupBehavior>();
	// Mini flyups come and go often, so their instances are pooled and reused.
	private readonly MultiObjectPool pool = new MultiObjectPool();

	public bool IsSceneChangeQueued { get; private set; }

	public GameObject UIRoot
	{
		get { return ServiceLocator.HUDUIRoot; }
	}

	// The town's HUD, under the HUD's UI root (null when none is shown).
	public TownHUD TownHUD
	{
		get { return UIRoot != null ? UIRoot.GetComponentInChildren<TownHUD>(true) : null; }
	}

	// The topmost open popup.
	public PopupBehavior CurrentPopup
	{
		get { return openPopups.Count > 0 ? openPopups[openPopups.Count - 1] : null; }
	}

	// The UI root scales pixel for pixel, so its size is the screen's.
	public float ActiveWidth
	{
		get { return Screen.width; }
	}

	public float ActiveHeight
	{
		get { return Screen.height; }
	}

	/// <summary>
	/// Opens the popup now, over any open one. It shows once it reports ready (OnPopupReady).
	/// </summary>
	public T OpenPopupImmediate<T>(string prefabName, bool showMask = false, bool hideHud = false) where T : Component
	{
		GameObject go = CreatePopupObject(prefabName);
		if (go == null)
		{
			return null;
		}
		PopupBehavior popup = go.GetComponent<PopupBehavior>();
		if (popup != null)
		{
			popup.ShowMask = showMask;
			Show(popup);
		}
		return go.GetComponent<T>();
	}

	/// <summary>
	/// Opens the popup when no other is open; until then it waits, inactive, at index of the
	/// queue (-1: at the end). It can be set up at once.
	/// </summary>
	public T QueuePopup<T>(string prefabName, bool showMask = false, bool hideHud = false, int index = -1) where T : Component
	{
		if (openPopups.Count == 0 && queuedPopups.Count == 0 && !IsSceneChangeQueued)
		{
			return OpenPopupImmediate<T>(prefabName, showMask, hideHud);
		}
		GameObject go = CreatePopupObject(prefabName);
		if (go == null)
		{
			return null;
		}
		PopupBehavior popup = go.GetComponent<PopupBehavior>();
		if (popup != null)
		{
			popup.ShowMask = showMask;
			go.SetActive(false);
			if (index < 0 || index > queuedPopups.Count)
			{
				queuedPopups.Add(popup);
			}
			else
			{
				queuedPopups.Insert(index, popup);
			}
		}
		return go.GetComponent<T>();
	}

	/// <summary>
	/// The popup is set up: it shows (now, or when its turn in the queue comes).
	/// </summary>
	public void OnPopupReady(object popupObject)
	{
		PopupBehavior popup = popupObject as PopupBehavior;
		if (popup == null && popupObject is Component)
		{
			popup = ((Component)popupObject).GetComponent<PopupBehavior>();
		}
		if (popup == null || popup.IsClosed)
		{
			return;
		}
		popup.IsReady = true;
		if (openPopups.Contains(popup) && !popup.IsOpen)
		{
			Open(popup);
		}
	}

	public T GetPopup<T>() where T : PopupBehavior
	{
		foreach (PopupBehavior popup in openPopups)
		{
			if (popup is T)
			{
				return (T)popup;
			}
		}
		return null;
	}

	/// <summary>
	/// Closes every popup (locked ones too when force is set) and drops the queued ones.
	/// </summary>
	public void CloseAllPopups(bool force = false)
	{
		foreach (PopupBehavior popup in queuedPopups.ToArray())
		{
			if (force || !popup.IsLockedPopup())
			{
				Flush(popup);
				Destroy(popup.gameObject);
			}
		}
		for (int i = openPopups.Count - 1; i >= 0; i--)
		{
			if (i < openPopups.Count && (force || !openPopups[i].IsLockedPopup()))
			{
				openPopups[i].Close();
			}
		}
	}

	/// <summary>
	/// Forgets the popup on go without closing it (no Cleanup); the caller destroys it.
	/// </summary>
	public void FlushPopup(GameObject go)
	{
		PopupBehavior popup = go.GetComponent<PopupBehavior>();
		if (popup != null)
		{
			Flush(popup);
			ShowNextQueued();
		}
	}

	/// <summary>
	/// PopupBehavior.Close: the popup leaves, Cleanup runs, the others hear of it and the next
	/// queued popup shows.
	/// </summary>
	public void ClosePopup(PopupBehavior popup)
	{
		if (popup.IsClosed)
		{
			return;
		}
		Flush(popup);
		popup.Cleanup();
		Destroy(popup.gameObject);
		foreach (PopupBehavior other in openPopups.ToArray())
		{
			other.OnAnotherPopupClosed();
		}
		ShowNextQueued();
	}

	/// <summary>
	/// A scene change is coming: popups close and queued ones wait for the next scene.
	/// </summary>
	public void QueueSceneChange(bool playTransition = false)
	{
		IsSceneChangeQueued = true;
		CloseAllPopups(true);
		if (ServiceLocator.LoadingScreen != null)
		{
			ServiceLocator.LoadingScreen.Show(playTransition);
		}
	}

	public void CancelSceneChange()
	{
		IsSceneChangeQueued = false;
		if (ServiceLocator.LoadingScreen != null)
		{
			ServiceLocator.LoadingScreen.Hide();
		}
		ShowNextQueued();
	}

	// The new scene is up.
	public void OnSceneChanged()
	{
		IsSceneChangeQueued = false;
		ShowNextQueued();
	}

	public void ShowFlyupText(string text, Color color = default(Color), string prefabName = null)
	{
		GameObject go = CreateUIObject(prefabName ?? FLYUP_PREFAB, UIRoot);
		if (go != null)
		{
			go.GetComponent<FlyupTextBehavior>().Init(text, color.Equals(default(Color)) ? FlyupTextBehavior.DEFAULT : color);
		}
	}

	/// <summary>
	/// A flyup about a resource: the text, then the resource's name; after delay seconds if given.
	/// </summary>
	public void ShowFlyupTextForResource(string displayText, Color color, string resourceId, float delay = 0f)
	{
		string text = displayText + " " + JB.GetEntityFriendlyName(resourceId);
		if (delay > 0f)
		{
			StartCoroutine(ShowFlyupLater(text, color, delay));
		}
		else
		{
			ShowFlyupText(text, color);
		}
	}

	private System.Collections.IEnumerator ShowFlyupLater(string text, Color color, float delay)
	{
		yield return new WaitForSeconds(delay);
		ShowFlyupText(text, color);
	}

	// An amount of a resource was gained.
	public void ShowResourceFlyup(string resource, double amount)
	{
		ShowFlyupTextForResource("+" + amount.ToString("N0"), FlyupTextBehavior.GOLD, resource);
	}

	/// <summary>
	/// Buys amount of resource with premium currency at its rate: spent and granted here, then
	/// sent to the server (ExchangeCurrencyTransaction); callback is sent to target after. Short of
	/// premium currency, an error flyup and nothing changes.
	/// </summary>
	public bool ExchangeCurrency(string resource, int amount, MonoBehaviour target, string callback)
	{
		int cost = ServiceLocator.PremiumCurrencyManager.GetGemCostForResource(resource, amount);
		if (cost > GameState.Player.GetResourceValue("e_resource_premium"))
		{
			ShowFlyupText(JB.Loc("error_not_enough_premium"), FlyupTextBehavior.ERROR);
			return false;
		}
		GameState.Player.GrantResource("e_resource_premium", -cost);
		GameState.Player.GrantResource(resource, amount);
		new ExchangeCurrencyTransaction(resource, amount).queue();
		if (target != null && callback != null)
		{
			new EventDelegate(target, callback).Execute();
		}
		return true;
	}

	/// <summary>
	/// Offers to buy the missing amounts (deltas) with gems: callback is sent to target after the
	/// purchase, failCallback when the player declines. Short of gems themselves, the player is
	/// sent to the gem shop instead (and null comes back). withBuilder adds a rush of the upgrade
	/// that ends first, to free its builder.
	/// </summary>
	public OutOfResourcePopupBehavior ShowOutOfResource(Dictionary<string, int> deltas, string source, string sourceId, MonoBehaviour target, string callback, string failCallback = null, bool showMask = true, bool withBuilder = false)
	{
		int premium;
		if (deltas.TryGetValue("e_resource_premium", out premium) && premium > 0)
		{
			OpenPopupImmediate<OutOfPremiumPopup>("OutOfPremiumPopup", showMask).Setup(JB.Loc("oor_pop_header"), JB.Loc("oor_pop_body"), JB.Loc("oor_pop_button"), source, sourceId, null, null);
			return null;
		}
		OutOfResourcePopupBehavior popup = OpenPopupImmediate<OutOfResourcePopupBehavior>("OutOfResourcePopup", showMask);
		popup.InitMultiple(deltas, source, sourceId, target != null && callback != null ? new EventDelegate(target, callback) : null, target != null && failCallback != null ? new EventDelegate(target, failCallback) : null, withBuilder);
		return popup;
	}

	/// <summary>
	/// A two-button confirm whose confirm button wakes only after seconds, counting down on its
	/// label; onConfirmed runs when it is then tapped. The button texts are localisation keys.
	/// </summary>
	public OneButtonPopup TimedConfirm(string title, string message, string cancelKey, string confirmKey, int seconds, System.Action onConfirmed)
	{
		OneButtonPopup popup = OpenPopupImmediate<OneButtonPopup>("DefaultPopup", true);
		ConfirmCountdown countdown = popup.gameObject.AddComponent<ConfirmCountdown>();
		popup.Setup2Buttons(title, message, JB.Loc(cancelKey), JB.Loc(confirmKey), countdown, null, "Confirm");
		countdown.Init(popup, seconds, onConfirmed);
		return popup;
	}

	/// <summary>
	/// Whether the next popup to show (the first queued) is of the type.
	/// </summary>
	public bool IsPopupTypeNext(System.Type type)
	{
		return queuedPopups.Count > 0 && type.IsInstanceOfType(queuedPopups[0]);
	}

	/// <summary>
	/// Loads ahead the profile art of the speakers in the narration among the triggers, so the
	/// narration popup shows them without a wait.
	/// </summary>
	public void ParseTriggersForConversation(string etId, TriggerData[] triggers)
	{
		foreach (TriggerData trigger in triggers)
		{
			if (!trigger.IsNarrationTrigger || string.IsNullOrEmpty(trigger.ActionSpeaker)) continue;
			GameObject speaker = ServiceLocator.EntityTemplates.getEntityTemplateByName(Util.ParseTarget(trigger.ActionSpeaker), false);
			AssetComponent asset = speaker == null ? null : speaker.GetComponent<AssetComponent>();
			if (asset != null && !string.IsNullOrEmpty(asset.Profile)) ServiceLocator.ResourceCache.LoadPrefab(asset.Profile);
		}
	}

	public bool IsQuestDetailsNext()
	{
		return queuedPopups.Count > 0 && queuedPopups[0].name.StartsWith("QuestDetails");
	}

	/// <summary>
	/// A short text that rises by offset from position under parent, then goes back to the pool.
	/// </summary>
	public void ShowMiniFlyupText(string text, Color color, GameObject parent, Vector3 position, float offset = 100f, float scale = 1f, EventDelegate.Callback callback = null)
	{
		GameObject go = pool.Checkout(MINI_FLYUP_PREFAB);
		if (go == null || parent == null)
		{
			return;
		}
		parent.AddChild(go);
		go.transform.localPosition = position;
		go.transform.localScale = new Vector3(scale, scale, 1f);
		MiniFlyupTextBehavior flyup = go.GetComponent<MiniFlyupTextBehavior>();
		flyup.Flyup.from = Vector3.zero;
		flyup.Flyup.to = new Vector3(0f, offset, 0f);
		flyup.Init(text, color, callback);
	}

	private void Show(PopupBehavior popup)
	{
		openPopups.Add(popup);
		popup.gameObject.SetActive(true);
		int depth = POPUP_DEPTH + 10 * openPopups.Count;
		UIPanel panel = popup.GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.depth = depth;
		}
		if (popup.ShowMask && popup.ShowUnderlay)
		{
			GameObject underlay = NGUITools.AddChild(popup.transform.parent != null ? popup.transform.parent.gameObject : null);
			underlay.name = popup.name + " Underlay";
			underlay.AddComponent<UIPanel>().depth = popup.AdjustUnderlay ? depth - 1 : POPUP_DEPTH;
			UISprite mask = underlay.AddComponent<UISprite>();
			mask.spriteName = "black";
			mask.alpha = 0.5f;
			EventDelegate.Add(underlay.AddComponent<UIButton>().onClick, popup.OnInterceptorClick);
			popup.Underlay = underlay;
		}
		if (popup.IsReady)
		{
			Open(popup);
		}
	}

	private void Open(PopupBehavior popup)
	{
		popup.IsOpen = true;
		popup.PlayOpenAnim();
		popup.OnOpen();
		popup.Initialized = true;
	}

	private void Flush(PopupBehavior popup)
	{
		popup.IsClosed = true;
		openPopups.Remove(popup);
		queuedPopups.Remove(popup);
		if (popup.Underlay != null)
		{
			Destroy(popup.Underlay);
			popup.Underlay = null;
		}
	}

	private void ShowNextQueued()
	{
		if (openPopups.Count == 0 && queuedPopups.Count > 0 && !IsSceneChangeQueued)
		{
			PopupBehavior next = queuedPopups[0];
			queuedPopups.RemoveAt(0);
			Show(next);
		}
	}

	private GameObject CreatePopupObject(string prefabName)
	{
		GameObject go = CreateUIObject(prefabName, UIRoot);
		if (go == null)
		{
			GameLog.error("No popup prefab " + prefabName);
		}
		return go;
	}

	private GameObject CreateUIObject(string prefabName, GameObject parent)
	{
		GameObject prefab = ServiceLocator.ResourceCache.LoadPrefab(prefabName);
		return prefab != null ? NGUITools.AddChild(parent, prefab) : null;
	}
}
