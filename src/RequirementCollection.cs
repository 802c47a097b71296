using System;
using System.Collections.Generic;

/// <summary>
/// Requirement sets by name ("Purchase", "Upgrade", "Locked", "Visible"...). Data: { set name:
/// [ requirement data, ... ] }, or { any key: [ { "RequirementName": set name, "Requirements":
/// [ requirement data, ... ] }, ... ] }. A name with no set has no requirements: it passes.
/// </summary>
[Serializable]
public class RequirementCollection
{
	public List<RequirementSet> RequirementsByName = new List<RequirementSet>();

	public void Initialize(Dictionary<string, object> data)
	{
		this.RequirementsByName = new List<RequirementSet>();
		if (data == null)
		{
			return;
		}
		foreach (KeyValuePair<string, object> entry in data)
		{
			List<object> list = entry.Value as List<object> ?? new List<object>();
			Dictionary<string, object> first = list.Count > 0 ? list[0] as Dictionary<string, object> : null;
			if (first != null && first.ContainsKey("RequirementName"))
			{
				foreach (object item in list)
				{
					Dictionary<string, object> setData = item as Dictionary<string, object>;
					this.Add(setData.SafeGetString("RequirementName"), setData.ContainsKey("Requirements") ? setData["Requirements"] as List<object> : null);
				}
			}
			else
			{
				this.Add(entry.Key, list);
			}
		}
	}

	private void Add(string name, List<object> requirements)
	{
		RequirementSet set = new RequirementSet();
		set.RequirementName = name;
		set.Initialize(requirements);
		this.RequirementsByName.Add(set);
	}

	public RequirementSet GetRequirementSetByName(string name)
	{
		return this.RequirementsByName.Find(set => set.RequirementName == name);
	}

	public bool HasRequirements(string name)
	{
		RequirementSet set = this.GetRequirementSetByName(name);
		return set != null && set.Requirements.Length > 0;
	}

	private Requirement[] Of(string name)
	{
		RequirementSet set = this.GetRequirementSetByName(name);
		return set == null ? new Requirement[0] : set.Requirements;
	}

	public RequirementCheckResult Check(string name, object target = null, Dictionary<string, object> vars = null)
	{
		RequirementCheckResult result = new RequirementCheckResult();
		foreach (Requirement req in this.Of(name))
		{
			if (!req.Check(vars))
			{
				result.Success = false;
				result.Failed.Add(req);
			}
		}
		return result;
	}

	/// <summary>
	/// Runs Process on every requirement of the set (spends its costs).
	/// </summary>
	public void Process(string name)
	{
		foreach (Requirement req in this.Of(name))
		{
			req.Process();
		}
	}

	/// <summary>
	/// Resource name to the amount the set spends.
	/// </summary>
	public Dictionary<string, int> GetConsumeAmounts(string name, Dictionary<string, object> parameters = null)
	{
		Dictionary<string, int> amounts = new Dictionary<string, int>();
		foreach (Requirement req in this.Of(name))
		{
			if (req.Type == "ConsumeResourceRequirement")
			{
				amounts[req.CounterName] = amounts.GetOrDefault(req.CounterName, 0) + req.Value;
			}
		}
		return amounts;
	}

	/// <summary>
	/// Resource name to how much is missing, for the resource requirements that fail.
	/// </summary>
	public Dictionary<string, int> GetConsumeDeltas(string name, Dictionary<string, object> vars)
	{
		Dictionary<string, int> deltas = new Dictionary<string, int>();
		foreach (Requirement req in this.GetResourcesRequired(name, vars))
		{
			double delta = req.Delta(vars);
			if (delta > 0 && !req.Check(vars))
			{
				deltas[req.CounterName] = deltas.GetOrDefault(req.CounterName, 0) + (int)Math.Ceiling(delta);
			}
		}
		return deltas;
	}

	public List<Requirement> GetResourcesRequired(string name, object target)
	{
		return new List<Requirement>(Array.FindAll(this.Of(name), req => req.Type == "ConsumeResourceRequirement" || req.Type == "ResourceRequirement" || req.Type == "DeltaResourceRequirement"));
	}

	/// <summary>
	/// The texts of the requirements that fail, one a line.
	/// </summary>
	public string GetLocalizedMessage(string name, Dictionary<string, object> context = null)
	{
		List<string> lines = new List<string>();
		foreach (Requirement req in this.Check(name, null, context).Failed)
		{
			lines.Add(req.GetLocalizedString());
		}
		return string.Join("\n", lines.ToArray());
	}

	/// <summary>
	/// The guildhall level the set asks for, 0 when none.
	/// </summary>
	public int GetRequiredGuildhallLevel(string name, object target)
	{
		Requirement req = Array.Find(this.Of(name), r => r.Type == "CounterRequirement" && r.CounterName == "GuildhallLevel");
		return req == null ? 0 : req.Value;
	}

	/// <summary>
	/// How many of the building may be owned: the bound of an owned-buildings "less" check
	/// (strict "<" allows one fewer), Int32.MaxValue when there is none.
	/// </summary>
	public int GetBuildingOwnedCapacity(string name, object target)
	{
		Requirement req = Array.Find(this.Of(name), r => r.Type == "BuildingsOwnedRequirement" && (r.CheckType == "<" || r.CheckType == Requirement.CHECK_TYPE_LTE));
		if (req == null)
		{
			return Int32.MaxValue;
		}
		return req.CheckType == "<" ? req.Value : req.Value + 1;
	}
}
