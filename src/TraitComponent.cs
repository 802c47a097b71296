/*
 * Configures a trait whose value grows linearly with level. Its combat actions are resolved from
 * their template names and returned ordered by Priority.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class TraitComponent : BaseComponent
{
    public string CombatType;
    public string TargetAttribute;
    public double BaseValue;
    public double ValueGrowth;
    public List<string> CombatActions;
    public RequirementCollection TraitRequirement;


    public TraitComponent()
    {
    }

    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {    
        CombatActions = new List<string>();
        if (componentData.ContainsKey("CombatActions"))
        {
            List<object> componentList = componentData["CombatActions"] as List<object>;
            foreach (var name in componentList)
            {
                CombatActions.Add(name.ToString());
            }
        }

        TraitRequirement = new RequirementCollection();
        if (componentData.ContainsKey("TraitRequirement")){
            TraitRequirement.Initialize(componentData["TraitRequirement"] as Dictionary<string,object>);
        }
    
        base.InitializeComponent(entityName, componentData);
    }

    public float GetTraitValue(int level)
    {
        // Level 1 yields BaseValue. For example, base 10, growth 2.5 and level 3 give 10 + 2.5 × 2
        // = 15.
        return (float)BaseValue + (float)(ValueGrowth * (level - 1));
    }

    public List<CombatActionComponent> GetSortedCombatActions()
    {
        List<CombatActionComponent> actions = new List<CombatActionComponent>();
        foreach (string name in CombatActions)
        {
            GameObject ability = ServiceLocator.EntityTemplates.getEntityTemplateByName(name);
            CombatActionComponent cac = ability.GetComponent<CombatActionComponent>();
            actions.Add(cac);
        }

        // sort the set so that all the abilties are ordered correctly
        actions.Sort( ( a,  b) => {
            // The order is ascending, so lower Priority comes first; List.Sort is unstable, so
            // equal priorities have no fixed order.
            return a.Priority.CompareTo(b.Priority);
        });

        return actions;
    }
}
