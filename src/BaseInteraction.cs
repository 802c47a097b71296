using System;
using UnityEngine;

/// <summary>
/// What a building (or town hero) offers for one of its components, added by its
/// InteractionController from the InteractionRegistry. An interaction with an entry text shows
/// one line in the building's menu while it is selected; a tap on it runs OnSelected. The plain
/// BaseInteraction offers nothing.
/// </summary>
public class BaseInteraction : MonoBehaviour
{
	[NonSerialized] public InteractionController Controller;
	// The component of the template (or of the rig) this interaction is for.
	[NonSerialized] public Component Source;

	protected UILabel entry;

	public EntityPersistentData Data
	{
		get { return this.Controller.Data; }
	}

	public virtual void Init(InteractionController controller, Component source)
	{
		this.Controller = controller;
		this.Source = source;
	}

	/// <summary>
	/// The entry's text now, or null for no entry (nothing to offer at the moment).
	/// </summary>
	public virtual string GetEntryText()
	{
		return null;
	}

	// Entries that only show a state take no taps.
	public virtual bool IsTappable
	{
		get { return false; }
	}

	public virtual void OnSelected()
	{
	}

	/// <summary>
	/// Brings the entry in the menu up to date: made on first need, hidden while there is nothing
	/// to offer.
	/// </summary>
	public virtual void UpdateInteraction()
	{
		string text = this.Controller.Data != null || this.Controller.IsRig ? this.GetEntryText() : null;
		if (this.entry == null && text != null)
		{
			GameObject go = NGUITools.AddChild(this.Controller.Menu);
			go.name = this.GetType().Name.Replace("Interaction", string.Empty);
			this.entry = go.AddComponent<UILabel>();
			if (this.IsTappable)
			{
				EventDelegate.Add(go.AddComponent<UIButton>().onClick, this.OnSelected);
			}
		}
		if (this.entry != null)
		{
			this.entry.gameObject.SetActive(text != null);
			this.entry.text = text ?? string.Empty;
		}
	}
}
