/*
 * Loads formation slots from a Units map whose values are "x,y" strings, turning each into a
 * position with z of 0, and looks up a slot by template id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FormationComponent : BaseComponent
{
    public List<FormationUnitElement> Units;
    public FormationComponent()
    {
    }

    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {
        base.InitializeComponent(entityName, componentData);
        this.Units = new List<FormationUnitElement>();
        if (componentData.ContainsKey("Units"))
        {
            Dictionary<string, object> unitCollection = componentData.GetSubtree("Units");
            foreach (var kvp in unitCollection)
            {
                string[] position = kvp.Value.ToString().Split(',');
                FormationUnitElement newUnit = new FormationUnitElement();
                newUnit.Name = kvp.Key;
                newUnit.Position = new Vector3(Convert.ToInt32(position[0]), Convert.ToInt32(position[1]), 0f);
                this.Units.Add(newUnit);
            }
        }
    }

    /// <summary>
    /// Returns the first unit with that name; with no match the result is Vector3.zero.
    /// </summary>
    public Vector3 GetUnitPosition(string entityTemplateId)
    {
        foreach (FormationUnitElement unitElement in this.Units)
        {
            if (unitElement.Name == entityTemplateId)
            {
                return unitElement.Position;
            }
        }
        return Vector3.zero;
    }
}
