/*
 * Holds defense settings and requirements, and records or checks which heroes defend an entity
 * through its persistent Defensive data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class DefensiveComponent : BaseComponent
{
    public double Duration;
    public int DefenderCount;
    public int LeaderCount;
    public bool MasterDefense;
    public RequirementCollection Requirements;
    public DefensiveComponent()
    {
    }

    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {
        this.Requirements = new RequirementCollection();
        if (componentData.ContainsKey("Requirements"))
        {
            this.Requirements.Initialize(componentData["Requirements"] as Dictionary<string, object>);
        }
        base.InitializeComponent(entityName, componentData);
    }

    /// <summary>
    /// Replaces the whole hero list with a new list built from the given ids.
    /// </summary>
    public void StartDefending(EntityPersistentData persistData, string[] heroIds)
    {
        persistData.Defensive.HeroIds = heroIds.ToList<string>();
    }

    public bool HasHero(EntityPersistentData persistData, string heroId)
    {
        return persistData.Defensive.HeroIds.Contains(heroId);
    }
}
