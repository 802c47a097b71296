using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on a building of the town (or a hero walking it) and holds one interaction per component
/// of its template that the InteractionRegistry maps. A tap selects it: its Menu opens with the
/// interactions' entries; a second tap, or selecting another, closes it.
/// </summary>
public class InteractionController : MonoBehaviour
{
	public string EntityId;
	public string EntityTemplateId;
	[NonSerialized] public GameObject EntityTemplate;
	public GameObject Menu;
	public bool IsReadOnly;
	public bool IsRig;

	private bool interactive = true;
	private EntityPersistentData rigData;

	public EntityPersistentData Data
	{
		get
		{
			EntityPersistentData data;
			return this.IsRig ? this.rigData : GameState.Map != null && GameState.Map.Fixtures.TryGetValue(this.EntityId, out data) ? data : null;
		}
	}

	public bool IsSelected
	{
		get { return this.Menu.activeSelf; }
	}

	public void Init(EntityPersistentData data, bool isReadOnly)
	{
		this.Setup(data, isReadOnly);
		if (this.EntityTemplate == null)
		{
			return;
		}
		foreach (BaseComponent component in this.EntityTemplate.GetComponents<BaseComponent>())
		{
			this.AddInteraction(component);
		}
		this.RefreshChildInteractions();
		// A fixture of the player's own town has come into view.
		if (!isReadOnly)
		{
			ServiceLocator.TriggerManager.HandleTrigger(this.EntityTemplate, TriggerComponent.TRIGGER_ON_VIEW);
		}
	}

	/// <summary>
	/// A town hero: its interactions come from the rig on this object.
	/// </summary>
	public void InitRig(EntityPersistentData heroData, bool isReadOnly)
	{
		this.IsRig = true;
		this.rigData = heroData;
		this.Setup(heroData, isReadOnly);
		foreach (Component component in this.GetComponents<Component>())
		{
			this.AddInteraction(component);
		}
		this.RefreshChildInteractions();
	}

	private void Setup(EntityPersistentData data, bool isReadOnly)
	{
		this.EntityId = data.EntityId;
		this.EntityTemplateId = data.EntityTemplateId;
		this.EntityTemplate = ServiceLocator.EntityTemplates.getEntityTemplateByName(data.EntityTemplateId);
		this.IsReadOnly = isReadOnly;
		if (this.Menu == null)
		{
			this.Menu = NGUITools.AddChild(this.gameObject);
			this.Menu.name = "Menu";
		}
		this.Menu.SetActive(false);
	}

	private void AddInteraction(Component component)
	{
		Type type = InteractionRegistry.GetInteraction(component.GetType());
		if (type != null && this.GetComponent(type) == null)
		{
			((BaseInteraction)this.gameObject.AddComponent(type)).Init(this, component);
		}
	}

	public bool IsUpgrading()
	{
		EntityPersistentData data = this.Data;
		return data != null && data.Upgrade != null && data.Upgrade.IsUpgrading();
	}

	public void RefreshChildInteractions()
	{
		foreach (BaseInteraction interaction in this.GetComponents<BaseInteraction>())
		{
			interaction.UpdateInteraction();
		}
	}

	// A read-only town (someone else's) can be looked at but not used.
	public void SetInteractive(bool enable)
	{
		this.interactive = enable;
		if (!enable)
		{
			this.Deselect();
		}
	}

	// The tap on the building.
	public void OnClick()
	{
		MapScene scene = ServiceLocator.SceneManager.GetActiveScene() as MapScene;
		if (!this.interactive || this.IsReadOnly || scene == null)
		{
			return;
		}
		if (this.IsSelected)
		{
			scene.DeselectActiveFixture();
		}
		else
		{
			if (this.IsRig)
			{
				this.GetComponent<RigComponent>().OnRigClick();
			}
			scene.SelectFixture(this);
		}
	}

	public void Select()
	{
		this.RefreshChildInteractions();
		this.Menu.SetActive(true);
	}

	public void Deselect()
	{
		if (this.Menu != null)
		{
			this.Menu.SetActive(false);
		}
	}
}
