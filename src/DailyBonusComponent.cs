/*
 * Builds a list of daily bonus entries from the Schedule list in the component's configuration
 * data.
 */
using System;
using System.Collections.Generic;

public class DailyBonusComponent : BaseComponent
{
    public string Month;
    public List<DailyBonusElement> Schedule;

    public DailyBonusComponent()
    {
    }

    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {
        this.Schedule = new List<DailyBonusElement>();
        if (componentData.ContainsKey("Schedule"))
        {
            List<object> dailyBonusElements = componentData["Schedule"] as List<object>;
            foreach (object element in dailyBonusElements)
            {
                Dictionary<string, object> elementHash = element as Dictionary<string, object>;
                DailyBonusElement newElement = new DailyBonusElement();
                newElement.Type = elementHash["Type"].ToString();
                newElement.Key = elementHash["Key"].ToString();
                newElement.Quantity = Convert.ToDouble(elementHash["Quantity"]);
                newElement.Params = new DailyBonusParams();
                if (elementHash.ContainsKey("Params"))
                {
                    Dictionary<string, object> paramDictionary = elementHash["Params"] as Dictionary<string, object>;
                    newElement.Params.StartingLevel = DictionaryExtensions.SafeGetInt(paramDictionary, "StartingLevel", 1);
                    newElement.Params.EvolveLevel = DictionaryExtensions.SafeGetInt(paramDictionary, "EvolveLevel", 1);
                    newElement.Params.EquipmentLevel = DictionaryExtensions.SafeGetInt(paramDictionary, "EquipmentLevel", 0);
                }
                this.Schedule.Add(newElement);
            }
        }

        base.InitializeComponent(entityName, componentData);
    }
}
