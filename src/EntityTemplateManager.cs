using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's entity templates (ServiceLocator.EntityTemplates). The data is one JSON object of
/// template name to { "Inherits", "SeriesId", "Tags", "Components": { type name: data } }; a
/// template's fields and component data merge over its parent's, key by key. Each template is a
/// GameObject under an inactive root, carrying a JuiceboxGameObjectComponent and its components,
/// made by type name and set up with InitializeComponent.
/// </summary>
public class EntityTemplateManager
{
	public EntityTemplateIndex Index = new EntityTemplateIndex();

	private Dictionary<string, Dictionary<string, object>> rawTemplates = new Dictionary<string, Dictionary<string, object>>();
	private Dictionary<string, Dictionary<string, object>> merged = new Dictionary<string, Dictionary<string, object>>();
	private Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
	private GameObject root;
	private int lastEntityId;

	/// <summary>
	/// Loads the templates from a text asset under Resources (by default Data/entities).
	/// </summary>
	public void LoadFromResources(string path = "Data/entities")
	{
		TextAsset asset = Resources.Load<TextAsset>(path);
		if (asset == null)
		{
			throw new Exception("Entity templates not found: " + path);
		}
		this.Load(asset.text);
	}

	public void Load(string json)
	{
		Dictionary<string, object> data = Json.Deserialize(json) as Dictionary<string, object>;
		if (data == null)
		{
			throw new Exception("Entity template data is not a JSON object");
		}
		if (this.root == null)
		{
			this.root = new GameObject("EntityTemplates");
			this.root.SetActive(false);
			UnityEngine.Object.DontDestroyOnLoad(this.root);
		}
		foreach (KeyValuePair<string, object> entry in data)
		{
			this.rawTemplates[entry.Key] = entry.Value as Dictionary<string, object>;
		}
		foreach (string name in data.Keys)
		{
			this.getEntityTemplateByName(name);
		}
	}

	/// <summary>
	/// Null for a name with no template; quiet skips the error log where a miss is expected.
	/// </summary>
	public GameObject getEntityTemplateByName(string name, bool quiet = false)
	{
		GameObject template;
		if (name == null)
		{
			return null;
		}
		if (this.templates.TryGetValue(name, out template))
		{
			return template;
		}
		Dictionary<string, object> data = this.GetMergedData(name);
		if (data == null)
		{
			if (!quiet)
			{
				GameLog.error("No entity template named " + name);
			}
			return null;
		}
		template = this.Build(name, name, data);
		template.transform.parent = this.root.transform;
		this.templates[name] = template;
		List<string> tags = template.GetComponent<JuiceboxGameObjectComponent>().Tags;
		foreach (string tag in tags)
		{
			this.Index.Add(tag, template);
		}
		return template;
	}

	/// <summary>
	/// A new live entity of the template, with a fresh entity id and empty persistent data.
	/// </summary>
	public GameObject createEntityByName(string name)
	{
		Dictionary<string, object> data = this.GetMergedData(name);
		if (data == null)
		{
			GameLog.error("No entity template named " + name);
			return null;
		}
		this.lastEntityId++;
		string entityId = "local_" + name + "_" + this.lastEntityId;
		GameObject entity = this.Build(entityId, name, data);
		JuiceboxGameObjectComponent jgoc = entity.GetComponent<JuiceboxGameObjectComponent>();
		jgoc.EntityId = entityId;
		jgoc.Data = new EntityPersistentData();
		jgoc.Data.EntityId = entityId;
		jgoc.Data.EntityTemplateId = name;
		return entity;
	}

	/// <summary>
	/// A template is active unless its TimedContentComponent window (seconds of server time; an
	/// EndTime of 0 has no end) excludes now. Unknown names are not active.
	/// </summary>
	public bool IsEntityTemplateActive(string name)
	{
		GameObject template = this.getEntityTemplateByName(name, true);
		if (template == null)
		{
			return false;
		}
		TimedContentComponent timed = template.GetComponent<TimedContentComponent>();
		if (timed == null)
		{
			return true;
		}
		double now = ServiceLocator.time.projectedServerTimeInMilliseconds / 1000d;
		return now >= timed.StartTime && (timed.EndTime == 0 || now <= timed.EndTime);
	}

	private GameObject Build(string objectName, string templateName, Dictionary<string, object> data)
	{
		GameObject go = new GameObject(objectName);
		JuiceboxGameObjectComponent jgoc = go.AddComponent<JuiceboxGameObjectComponent>();
		jgoc.EntityTemplateId = templateName;
		jgoc.Inherits = data.SafeGetString("Inherits");
		jgoc.SeriesId = data.SafeGetString("SeriesId");
		List<object> tags = data.ContainsKey("Tags") ? data["Tags"] as List<object> : null;
		if (tags != null)
		{
			foreach (object tag in tags)
			{
				jgoc.Tags.Add(tag.ToString());
			}
		}
		Dictionary<string, object> components = data.GetSubtree("Components");
		if (components != null)
		{
			foreach (KeyValuePair<string, object> entry in components)
			{
				Type type = Type.GetType(entry.Key);
				if (type == null || !typeof(BaseComponent).IsAssignableFrom(type))
				{
					GameLog.error("Template " + templateName + " names an unknown component " + entry.Key);
					continue;
				}
				BaseComponent component = go.AddComponent(type) as BaseComponent;
				component.InitializeComponent(templateName, entry.Value as Dictionary<string, object> ?? new Dictionary<string, object>());
			}
		}
		return go;
	}

	/// <summary>
	/// The template's data over its parents' data; the parent's own Inherits is replaced by the
	/// child's, and component data merges per key.
	/// </summary>
	private Dictionary<string, object> GetMergedData(string name)
	{
		Dictionary<string, object> result;
		if (this.merged.TryGetValue(name, out result))
		{
			return result;
		}
		Dictionary<string, object> raw;
		if (!this.rawTemplates.TryGetValue(name, out raw) || raw == null)
		{
			return null;
		}
		result = new Dictionary<string, object>();
		string parent = raw.SafeGetString("Inherits");
		Dictionary<string, object> parentData = parent != null && parent != name ? this.GetMergedData(parent) : null;
		if (parentData != null)
		{
			foreach (KeyValuePair<string, object> entry in parentData)
			{
				result[entry.Key] = entry.Value;
			}
			Dictionary<string, object> components = new Dictionary<string, object>();
			Dictionary<string, object> parentComponents = parentData.GetSubtree("Components");
			if (parentComponents != null)
			{
				foreach (KeyValuePair<string, object> entry in parentComponents)
				{
					components[entry.Key] = new Dictionary<string, object>(entry.Value as Dictionary<string, object> ?? new Dictionary<string, object>());
				}
			}
			result["Components"] = components;
		}
		foreach (KeyValuePair<string, object> entry in raw)
		{
			if (entry.Key != "Components" || !result.ContainsKey("Components"))
			{
				result[entry.Key] = entry.Value;
				continue;
			}
			Dictionary<string, object> into = result.GetSubtree("Components");
			foreach (KeyValuePair<string, object> component in entry.Value as Dictionary<string, object>)
			{
				Dictionary<string, object> target = into.GetSubtree(component.Key);
				Dictionary<string, object> source = component.Value as Dictionary<string, object>;
				if (target == null || source == null)
				{
					into[component.Key] = component.Value;
					continue;
				}
				foreach (KeyValuePair<string, object> field in source)
				{
					target[field.Key] = field.Value;
				}
			}
		}
		this.merged[name] = result;
		return result;
	}
}
