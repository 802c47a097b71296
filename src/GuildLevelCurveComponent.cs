/*
 * Loads guild level distances into an array at index level minus one, each with an empty reward
 * list.
 */
using System.Collections.Generic;

public class GuildLevelCurveComponent : BaseComponent
{
    public GuildLevelCurveData[] CurveData;
    public GuildLevelCurveComponent()
    {
    }

    public override void InitializeComponent(string entityName, Dictionary<string, object> componentData)
    {
        if (componentData.ContainsKey("CurveData"))
        {
            List<object> curveList = componentData["CurveData"] as List<object>;
            this.CurveData = new GuildLevelCurveData[curveList.Count];
            if (curveList != null)
            {
                foreach (object item in curveList)
                {
                    Dictionary<string, object> curveHash = item as Dictionary<string, object>;
                    GuildLevelCurveData curveData = new GuildLevelCurveData();
                    curveData.Level = int.Parse(curveHash["Level"].ToString());
                    curveData.AetherDistance = int.Parse(curveHash["AetherDistance"].ToString());
                    curveData.LevelRewards = new List<Grant>();
                    this.CurveData[curveData.Level - 1] = curveData;
                }
            }
        }
        base.InitializeComponent(entityName, componentData);
    }
}
