using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a quest's narration steps one after another (hero, item, describe and game-rule boxes).
/// Continue shows the next step; a step with decision options waits for a choice, whose triggers
/// (one button a option under DecisionGrid), whose triggers then run. A step with a timer moves on
/// by itself when the timer runs out.
/// </summary>
public class QuestNarrationPopup : PopupBehavior
{
	public UILabel Speaker;
	public UILabel Title;
	public UILabel Body;
	public UILabel ButtonText;
	public UIGrid DecisionGrid;

	private class Step
	{
		public QuestNarrationElement Element;
		public string EtId;
		public TriggerData Trigger;
	}

	private readonly List<Step> steps = new List<Step>();
	private int current = -1;
	private float stepEndTime;

	public QuestNarrationElement CurrentElement
	{
		get { return this.current >= 0 && this.current < this.steps.Count ? this.steps[this.current].Element : null; }
	}

	public void QueueHero(string etId, string title, string buttonText, string actionSpeaker, string actionDialog, DecisionOption[] decisionOptions, double timerDuration, bool isSoloNarrator, bool preventSkip, bool leftAligned, TriggerData trigger, int targetIndex)
	{
		this.Add(etId, QuestNarrationElement.NarrationType.HeroNarrative, actionSpeaker, null, 0, title, actionDialog, buttonText, decisionOptions, timerDuration, isSoloNarrator, preventSkip, leftAligned, trigger, targetIndex);
	}

	public void QueueIcon(string actionKey, double actionQuantity, string title, string buttonText, string actionSpeaker, string actionDialog, bool isSoloNarrator, bool preventSkip, bool leftAligned, TriggerData trigger, int targetIndex)
	{
		this.Add(null, QuestNarrationElement.NarrationType.ItemNarrative, actionSpeaker, actionKey, actionQuantity, title, actionDialog, buttonText, null, 0, isSoloNarrator, preventSkip, leftAligned, trigger, targetIndex);
	}

	public void QueueDescribe(string etId, string actionSpeaker, string buttonText, string actionDialog, DecisionOption[] decisionOptions, double timerDuration, bool preventSkip, TriggerData trigger, int targetIndex)
	{
		this.Add(etId, QuestNarrationElement.NarrationType.DescribeNarrative, actionSpeaker, null, 0, null, actionDialog, buttonText, decisionOptions, timerDuration, true, preventSkip, false, trigger, targetIndex);
	}

	public void QueueBlank(string etId, string actionSpeaker, string buttonText, string actionDialog, DecisionOption[] decisionOptions, double timerDuration, bool preventSkip, TriggerData trigger, int targetIndex)
	{
		this.Add(etId, QuestNarrationElement.NarrationType.GameRuleNarrative, actionSpeaker, null, 0, null, actionDialog, buttonText, decisionOptions, timerDuration, true, preventSkip, false, trigger, targetIndex);
	}

	private void Add(string etId, QuestNarrationElement.NarrationType type, string actor, string resource, double quantity, string title, string body, string button, DecisionOption[] options, double duration, bool solo, bool preventSkip, bool facesLeft, TriggerData trigger, int targetIndex)
	{
		QuestNarrationElement e = new QuestNarrationElement();
		e.Type = type;
		e.Actor = actor;
		e.Resource = resource;
		e.Quantity = quantity;
		e.TitleKey = title;
		e.BodyKey = body;
		e.ButtonTextKey = button;
		e.DecisionOptions = options;
		e.Duration = duration;
		e.SoloNarrator = solo;
		e.PreventSkip = preventSkip;
		e.FacesLeft = facesLeft;
		Step step = new Step { Element = e, EtId = etId, Trigger = trigger };
		// An index counts from the step shown now: 1 is right after it.
		if (targetIndex >= 0 && this.current + targetIndex <= this.steps.Count)
		{
			this.steps.Insert(this.current + targetIndex, step);
		}
		else
		{
			this.steps.Add(step);
		}
	}

	public void Init()
	{
		this.current = -1;
		this.Next();
		ServiceLocator.UIManager.OnPopupReady(this);
	}

	public void OnContinueClicked()
	{
		QuestNarrationElement e = this.CurrentElement;
		if (e != null && e.DecisionOptions != null && e.DecisionOptions.Length > 0) return;
		this.Next();
	}

	/// <summary>
	/// The player chose the option at index: its triggers run with the decision named, then the
	/// story goes on.
	/// </summary>
	public void OnDecision(int index)
	{
		Step step = this.steps[this.current];
		DecisionOption option = step.Element.DecisionOptions[index];
		Dictionary<string, object> extra = new Dictionary<string, object>();
		// The options of one step share their id; the loot rolled for a choice is kept as "id#index".
		extra["DecisionId"] = option.ID;
		extra["Choice"] = index;
		if (option.Triggers != null)
		{
			ServiceLocator.TriggerManager.TriggerNarrativeAction(step.EtId, option.Triggers, extra);
		}
		this.Next();
	}

	private void Next()
	{
		this.current++;
		if (this.current >= this.steps.Count)
		{
			this.Close();
			return;
		}
		QuestNarrationElement e = this.steps[this.current].Element;
		this.Speaker.text = string.IsNullOrEmpty(e.Actor) ? "" : JB.GetEntityFriendlyName(Util.ParseTarget(e.Actor));
		this.Title.text = e.TitleKey == null ? "" : JB.Loc(e.TitleKey);
		this.Body.text = e.BodyKey == null ? "" : JB.Loc(e.BodyKey);
		if (e.Type == QuestNarrationElement.NarrationType.ItemNarrative)
		{
			this.Body.text += " " + e.Quantity + " " + JB.GetEntityFriendlyName(e.Resource);
		}
		this.ButtonText.text = JB.Loc(e.ButtonTextKey ?? "continue");
		this.stepEndTime = e.Duration > 0 ? Time.time + (float)e.Duration : 0f;
		// One button a decision option, Decision0, Decision1, ...
		this.DecisionGrid.gameObject.DestroyAllChildrenRIGHTNOW();
		for (int i = 0; e.DecisionOptions != null && i < e.DecisionOptions.Length; i++)
		{
			int choice = i;
			GameObject option = NGUITools.AddChild(this.DecisionGrid.gameObject);
			option.name = "Decision" + i;
			option.AddComponent<UILabel>().text = JB.Loc(e.DecisionOptions[i].Text);
			EventDelegate.Set(option.AddComponent<UIButton>().onClick, () => this.OnDecision(choice));
		}
		this.DecisionGrid.Reposition();
	}

	void Update()
	{
		if (this.stepEndTime > 0 && Time.time >= this.stepEndTime)
		{
			this.stepEndTime = 0;
			QuestNarrationElement e = this.CurrentElement;
			// A timed decision takes its default option when the time runs out.
			int choice = e != null && e.DecisionOptions != null ? System.Array.FindIndex(e.DecisionOptions, o => o.isDefault) : -1;
			if (choice >= 0) this.OnDecision(choice);
			else this.Next();
		}
	}
}
