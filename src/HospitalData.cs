using System.Collections.Generic;

/// <summary>
/// A hospital's beds: hero entity id to the time (seconds) its healing started.
/// </summary>
public class HospitalData : BaseComponentPersistentData
{
	public Dictionary<string, double> HospitalBeds = new Dictionary<string, double>();
}
