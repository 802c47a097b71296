// Stand-in for NGUI's controls (buttons, toggles, progress bars, inputs, scroll views): they keep
// their state and run their EventDelegate lists; the host sends OnClick as NGUI's UICamera would.
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
	public enum State { Normal, Disabled }

	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	private Color mDefaultColor = Color.white;
	private State mState;

	public Color defaultColor { get { return this.mDefaultColor; } set { this.mDefaultColor = value; this.UpdateColor(true); } }
	public State state { get { return this.mState; } set { this.mState = value; this.UpdateColor(true); } }

	// Tints this object's widget with the colour of the current state.
	public void UpdateColor(bool instant)
	{
		UIWidget w = this.GetComponent<UIWidget>();
		if (w == null) return;
		switch (this.mState)
		{
			case State.Disabled: w.color = this.disabledColor; break;
			default: w.color = this.mDefaultColor; break;
		}
	}
}

public class UIButton : UIButtonColor
{
	private static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	private bool mEnabled = true;
	private int mSpotlightClicks;

	public bool isEnabled
	{
		get { return this.mEnabled && this.enabled; }
		set { this.mEnabled = value; this.state = value ? State.Normal : State.Disabled; }
	}

	// Not stock NGUI: the project's tutorial spotlight counts the taps it still expects.
	public void AttachSpotlightArrow(int clicks) { this.mSpotlightClicks = clicks; }
	public int GetSpotlightClicks() { return this.mSpotlightClicks; }

	// NGUI's UICamera sends OnClick to the tapped object.
	public void OnClick()
	{
		if (current != null || !this.isEnabled) return;
		if (this.mSpotlightClicks > 0) this.mSpotlightClicks--;
		current = this;
		try { EventDelegate.Execute(this.onClick); }
		finally { current = null; }
	}
}

public class UIButtonScale : MonoBehaviour
{
}

public class UIToggle : UIWidgetContainer
{
	public static UIToggle current;
	// Toggles of one group (not 0) are on one at a time.
	public int group;
	// Shown while the toggle is on.
	public UIWidget activeSprite;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	private bool mValue;

	// A grouped toggle that is on stays on until another of its group turns on.
	public bool value { get { return this.mValue; } set { if (value || this.group == 0) this.Set(value, true, true); } }

	// Not stock NGUI: the project's Set with a notify switch.
	public void Set(bool state, bool notify, bool instant)
	{
		if (this.mValue == state) return;
		if (state && this.group != 0)
		{
			foreach (UIToggle other in FindObjectsOfType<UIToggle>())
				if (other != this && other.group == this.group) other.Set(false, true, instant);
		}
		this.mValue = state;
		if (this.activeSprite != null) this.activeSprite.gameObject.SetActive(state);
		if (!notify) return;
		UIToggle prev = current;
		current = this;
		try { EventDelegate.Execute(this.onChange); }
		finally { current = prev; }
	}

	void Start()
	{
		if (this.activeSprite != null) this.activeSprite.gameObject.SetActive(this.mValue);
	}

	public void OnClick()
	{
		if (this.enabled) this.value = !this.mValue;
	}
}

public class UIToggledObjects : MonoBehaviour
{
	public List<GameObject> activate = new List<GameObject>();

	void Awake()
	{
		UIToggle toggle = this.GetComponent<UIToggle>();
		if (toggle != null) EventDelegate.Add(toggle.onChange, this.Toggle);
	}

	public void Toggle()
	{
		bool val = UIToggle.current.value;
		foreach (GameObject go in this.activate) if (go != null) go.SetActive(val);
	}
}

public class UIProgressBar : UIWidgetContainer
{
	public UIWidget foregroundWidget;
	// Not stock NGUI: the project's bar eases its shown value toward value at updateSpeed.
	public float updateSpeed = 0.1f;
	public float displayValue;
	private float mValue;

	public float value { get { return this.mValue; } set { this.mValue = Mathf.Clamp01(value); } }

	public void SyncDisplayValue() { this.displayValue = this.mValue; }

	void Update()
	{
		if (this.displayValue != this.mValue) this.displayValue = Mathf.MoveTowards(this.displayValue, this.mValue, this.updateSpeed);
	}
}

public class UIInput : MonoBehaviour
{
	public enum Validation { None, Name }

	public Validation validation;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	// Not stock NGUI: the project's switches for the on-screen keyboard and focus.
	public bool suppressDeselect;
	public bool suppressKeyboard;
	public bool suppressSelect;
	private string mValue;

	// A new value (typed, or set by the code) runs onChange.
	public string value
	{
		get { return this.mValue; }
		set
		{
			if (this.mValue == value) return;
			this.mValue = value;
			EventDelegate.Execute(this.onChange);
		}
	}
	public string defaultText { get; set; }
	public bool isSelected { get; set; }
	public string text { get { return this.value; } set { this.value = value; } }
	public bool selected { get { return this.isSelected; } set { this.isSelected = value; } }

	public void ForceSelect() { this.isSelected = true; }

	// What NGUI does when the player presses return.
	public void Submit()
	{
		EventDelegate.Execute(this.onSubmit);
	}
}

public class UIScrollView : MonoBehaviour
{
	public void Press(bool pressed) { }
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}
