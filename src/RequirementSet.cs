using System;
using System.Collections.Generic;

/// <summary>
/// A named list of requirements that pass together.
/// </summary>
[Serializable]
public class RequirementSet
{
	public string RequirementName;
	public Requirement[] Requirements = new Requirement[0];

	public void Initialize(List<object> data)
	{
		List<Requirement> list = new List<Requirement>();
		if (data != null)
		{
			foreach (object item in data)
			{
				list.Add(Requirement.Create(item as Dictionary<string, object>));
			}
		}
		this.Requirements = list.ToArray();
	}

	public bool CheckRequirements(Dictionary<string, object> reqParams)
	{
		foreach (Requirement req in this.Requirements)
		{
			if (!req.Check(reqParams))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// When every requirement passes, each is processed (costs are spent); otherwise nothing is.
	/// </summary>
	public bool CheckAndMeetRequirements(Dictionary<string, object> extraData)
	{
		if (!this.CheckRequirements(extraData))
		{
			return false;
		}
		foreach (Requirement req in this.Requirements)
		{
			req.Process(extraData);
		}
		return true;
	}
}
