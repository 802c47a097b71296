using System;

/// <summary>
/// How long (seconds) an injury of a severity lasts (MasterTuningComponent.InjuryTimes).
/// </summary>
[Serializable]
public class InjuryTimeElement
{
	public string Severity;
	public int TotalTime;
}
