using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This is a component used by harvesting stashes, which prevent some amount
/// of their resource from being transferred during a Harvest. Protected resource
/// is removed after a single successful harvest
/// </summary>
public class ResourceProtectionComponent : BaseComponent
{
    /// <summary>
    /// These are amounts withheld from transfer during a harvest. Per the class summary, they are
    /// cleared after one successful harvest.
    /// </summary>
    public double MaterialsProtected;
    public double CoinProtected;
	
    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {
        base.InitializeComponent(entityName, componentData);
    }
}
