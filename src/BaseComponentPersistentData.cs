using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Saved state of one component of an entity instance, loaded from the entity's persistent data.
/// </summary>
public class BaseComponentPersistentData
{
	public EntityPersistentData Data;

	/// <summary>
	/// The template of the entity this data belongs to.
	/// </summary>
	public GameObject EntityTemplate
	{
		get { return ServiceLocator.EntityTemplates.getEntityTemplateByName(this.Data.EntityTemplateId); }
	}

	/// <summary>
	/// By default fills the public fields named by the data's keys, as BaseComponent does.
	/// </summary>
	public virtual void LoadPersistentData(Dictionary<string, object> componentData, EntityPersistentData bag)
	{
		BaseComponent.Fill(this, componentData);
		this.Data = bag;
	}
}
