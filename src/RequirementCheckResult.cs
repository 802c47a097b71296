using System.Collections.Generic;

/// <summary>
/// The outcome of RequirementCollection.Check: whether all passed, and the ones that did not.
/// </summary>
public class RequirementCheckResult
{
	public bool Success = true;
	public List<Requirement> Failed = new List<Requirement>();
}
