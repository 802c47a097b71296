using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks a GameObject as a game entity: its instance id, its template and the template's
/// parent, tags and series, and the persistent data of the instance.
/// </summary>
public class JuiceboxGameObjectComponent : MonoBehaviour
{
	public string EntityId;
	public string EntityTemplateId;
	public string Inherits;
	public string SeriesId;
	public List<string> Tags = new List<string>();
	public EntityPersistentData Data;
}
